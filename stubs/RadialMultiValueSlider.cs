// Stand-in for the RadialMultiValueSlider control (a third-party UI asset): its named values only, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class RadialMultiValueSlider : MonoBehaviour
{
    [Serializable]
    public class Value
    {
        public string name;
        // The value's share, 0..1 (0.25 is a quarter).
        public float actualValue;
    }

    public List<Value> values = new List<Value>();
}

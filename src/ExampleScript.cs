/*
 * Draws one IMGUI row per slider value with its name and its share as a percentage.
 */
using UnityEngine;

public class ExampleScript : MonoBehaviour
{

    public RadialMultiValueSlider slider;

    void OnGUI()
    {
        foreach (RadialMultiValueSlider.Value v in slider.values)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(v.name, GUILayout.Width(150));
            // 0.25 prints as "25.0000%".
            GUILayout.Label((v.actualValue * 100).ToString("00.0000") + "%");
            GUILayout.EndHorizontal();
        }
    }
}

// Stand-in for Unity UI (UnityEngine.UI) controls: Selectable, Button, Slider. Plain: selection goes to the EventSystem; no clicks (the host sends the messages).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        // Makes this object the EventSystem's selected object.
        public virtual void Select()
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // Here it selects too (Unity only shows the selected look; the scripts call it beside Select).
        public virtual void OnSelect(BaseEventData eventData)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
    }

    // value kept between its minimum (0) and maxValue, as in Unity (changing maxValue clamps it again).
    public class Slider : Selectable
    {
        [SerializeField]
        private float m_MinValue = 0f;
        [SerializeField]
        private float m_MaxValue = 1f;
        [SerializeField]
        private float m_Value = 0f;

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; m_Value = Mathf.Clamp(m_Value, m_MinValue, m_MaxValue); }
        }

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }
    }
}

// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem (the selected object), BaseEventData. Plain, no input modules.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;

        // The enabled scene EventSystem, or else one kept aside, so it is always there.
        public static EventSystem current
        {
            get
            {
                if (ReferenceEquals(s_Current, null) || s_Current == null)
                {
                    s_Current = new EventSystem();
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        private void OnEnable()
        {
            s_Current = this;
        }

        private void OnDisable()
        {
            if (ReferenceEquals(s_Current, this))
            {
                s_Current = null;
            }
        }
    }
}

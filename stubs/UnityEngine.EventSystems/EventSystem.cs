// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem (the selected object), BaseEventData. Plain, no input modules.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;

        // One kept aside, so it is always there.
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
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }
    }
}

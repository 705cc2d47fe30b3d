// Stand-in for Unity's EventSystem and input modules: current system, selection, and raycasts against host-registered targets.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] private bool m_sendNavigationEvents = true;
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        // Host side: the objects a pointer raycast hits (no rendering here, so the host says what lies under the pointer).
        public List<GameObject> RaycastTargets { get; } = new List<GameObject>();

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                int index = s_Systems.IndexOf(value);
                if (index >= 0)
                {
                    s_Systems.RemoveAt(index);
                    s_Systems.Insert(0, value);
                }
            }
        }

        public bool sendNavigationEvents
        {
            get { return m_sendNavigationEvents; }
            set { m_sendNavigationEvents = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A select started while another is running returns silently here; Unity also logs an
            // error.
            if (m_SelectionGuard || selected == m_CurrentSelected)
                return;
            m_SelectionGuard = true;
            var previous = m_CurrentSelected;
            m_CurrentSelected = selected;
            if (previous != null)
                foreach (var h in previous.GetComponents<IDeselectHandler>())
                    if (IsLive(h)) h.OnDeselect(pointer);
            if (selected != null)
                foreach (var h in selected.GetComponents<ISelectHandler>())
                    if (IsLive(h)) h.OnSelect(pointer);
            m_SelectionGuard = false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>
        /// The pointer's position is not tested: each active target in RaycastTargets counts as a
        /// hit, in list order; Unity asks its raycasters and sorts the hits.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            int index = 0;
            foreach (var target in RaycastTargets)
            {
                if (target == null || !target.activeInHierarchy)
                    continue;
                raycastResults.Add(new RaycastResult
                {
                    gameObject = target,
                    index = index++,
                    screenPosition = eventData.position,
                    worldPosition = target.transform.position
                });
            }
        }

        /// <summary>
        /// Fixed false here, as is the overload below; Unity asks the current input module.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        private static bool IsLive(object handler)
        {
            var b = handler as Behaviour;
            return ReferenceEquals(b, null) || b.isActiveAndEnabled;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this))
                s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }
}

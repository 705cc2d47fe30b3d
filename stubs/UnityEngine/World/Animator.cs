// Stand-in for Unity's Animator and its companions: parameters kept, states set by the host, state behaviours called by the host; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string m_Name = "";
        public AnimatorControllerParameterType m_Type = AnimatorControllerParameterType.Float;
        public float m_DefaultFloat;
        public int m_DefaultInt;
        public bool m_DefaultBool;

        public string name { get { return m_Name; } set { m_Name = value; } }
        public int nameHash { get { return Animator.StringToHash(m_Name); } }
        public AnimatorControllerParameterType type { get { return m_Type; } set { m_Type = value; } }
        public float defaultFloat { get { return m_DefaultFloat; } set { m_DefaultFloat = value; } }
        public int defaultInt { get { return m_DefaultInt; } set { m_DefaultInt = value; } }
        public bool defaultBool { get { return m_DefaultBool; } set { m_DefaultBool = value; } }
    }

    // The controller asset; its parameter list seeds the animators that use it.
    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }

        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal int m_Path;
        internal int m_Tag;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal bool m_Loop;

        public int shortNameHash { get { return m_Name; } }
        public int fullPathHash { get { return m_Path; } }
        public int tagHash { get { return m_Tag; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_Name || h == m_Path;
        }

        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == m_Tag;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationEvent
    {
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public class Animator : Behaviour
    {
        class Param
        {
            public AnimatorControllerParameterType type;
            public float f;
            public int i;
            public bool b;
        }

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;

        Dictionary<int, Param> values;
        readonly List<int> order = new List<int>();
        readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
        readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        // A deterministic 32-bit hash of the name (FNV-1a over its UTF-16 code units).
        public static int StringToHash(string name)
        {
            if (name == null) name = "";
            uint h = 2166136261;
            foreach (char c in name)
            {
                h ^= c;
                h *= 16777619;
            }
            int hash = unchecked((int)h);
            lock (names)
                names[hash] = name;
            return hash;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; values = null; order.Clear(); }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        Dictionary<int, Param> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<int, Param>();
                    if (m_Controller != null && m_Controller.parameters != null)
                        foreach (AnimatorControllerParameter p in m_Controller.parameters)
                        {
                            if (p == null) continue;
                            Param v = Get(p.nameHash, p.type);
                            v.f = p.defaultFloat;
                            v.i = p.defaultInt;
                            v.b = p.defaultBool;
                        }
                }
                return values;
            }
        }

        /// <summary>
        /// Setting a name the controller lacks adds a parameter here, where Unity only warns and
        /// keeps nothing; reading an unknown name gives 0 or false.
        /// </summary>
        Param Get(int id, AnimatorControllerParameterType type)
        {
            Dictionary<int, Param> all = values ?? Values;
            Param p;
            if (!all.TryGetValue(id, out p))
            {
                p = new Param { type = type };
                all[id] = p;
                order.Add(id);
            }
            return p;
        }

        Param Find(int id)
        {
            Param p;
            Values.TryGetValue(id, out p);
            return p;
        }

        // The controller's parameters, then those set since under a name the controller lacks.
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                Dictionary<int, Param> all = Values;
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (int id in order)
                {
                    string n;
                    lock (names)
                        names.TryGetValue(id, out n);
                    Param p = all[id];
                    list.Add(new AnimatorControllerParameter { name = n ?? "", type = p.type, defaultFloat = p.f, defaultInt = p.i, defaultBool = p.b });
                }
                return list.ToArray();
            }
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Get(id, AnimatorControllerParameterType.Float).f = value; }
        /// <summary>
        /// The value is set at once; Unity moves toward it over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { Param p = Find(id); return p != null ? p.f : 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Get(id, AnimatorControllerParameterType.Int).i = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { Param p = Find(id); return p != null ? p.i : 0; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Get(id, AnimatorControllerParameterType.Bool).b = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { Param p = Find(id); return p != null && p.b; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// The trigger stays set until ResetTrigger; Unity clears it when a transition uses it.
        /// </summary>
        public void SetTrigger(int id) { Get(id, AnimatorControllerParameterType.Trigger).b = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Get(id, AnimatorControllerParameterType.Trigger).b = false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            states.TryGetValue(layerIndex, out info);
            return info;
        }

        // The host's part: makes the named state current on a layer (what the controller would do).
        public void SetCurrentState(string name, string tag = null, float normalizedTime = 0f, bool loop = false, float length = 1f, int layerIndex = 0)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = StringToHash(name);
            // The path always starts with "Base Layer.", whatever the layer index; in Unity it
            // starts with that layer's own name.
            info.m_Path = StringToHash("Base Layer." + name);
            info.m_Tag = StringToHash(tag ?? "");
            info.m_NormalizedTime = normalizedTime;
            info.m_Loop = loop;
            info.m_Length = length;
            states[layerIndex] = info;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            // A layer of -1 means layer 0 here; Unity searches its layers for a state with this
            // name.
            SetCurrentState(stateName, null, normalizedTime, false, 1f, layer < 0 ? 0 : layer);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = 0f)
        {
            // The state changes at once, with no blend over transitionDuration as in Unity.
            Play(stateName, layer, normalizedTime);
        }

        public void Rebind()
        {
            values = null;
            order.Clear();
            states.Clear();
        }

        // The host's part: attaches a state behaviour, as the controller's states would hold it.
        public void AddBehaviour(StateMachineBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour b in behaviours)
                if (b is T) return (T)b;
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> list = new List<T>();
            foreach (StateMachineBehaviour b in behaviours)
                if (b is T) list.Add((T)b);
            return list.ToArray();
        }
    }
}

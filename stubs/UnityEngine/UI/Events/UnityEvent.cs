// Stand-in for UnityEngine.Events (UnityEvent, UnityAction; part of the engine stand-in, see README).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // The modes the plain data wires: a method without arguments, or one with a fixed int.
    public enum PersistentListenerMode
    {
        Void = 1,
        Int = 3
    }

    // The fixed argument of a listener wired in a scene or prefab.
    [Serializable]
    internal class ArgumentCache
    {
        [SerializeField] internal int m_IntArgument;
    }

    // A listener wired in a scene or prefab: a method of a target object, called by name.
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode;
        [SerializeField] internal ArgumentCache m_Arguments = new ArgumentCache();

        internal void Invoke()
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
            {
                return;
            }
            Type[] types = m_Mode == PersistentListenerMode.Int ? new[] { typeof(int) } : Type.EmptyTypes;
            Object target = m_Target;
            MethodInfo method = FindMethod(target.GetType(), types);
            // The plain forms name a GameObject ("@Path"): the call goes to its first component with the method.
            if (method == null && target is GameObject)
            {
                foreach (Component c in ((GameObject)target).GetComponents<Component>())
                {
                    if ((method = FindMethod(c.GetType(), types)) != null)
                    {
                        target = c;
                        break;
                    }
                }
            }
            if (method == null)
            {
                return;
            }
            object[] args = m_Mode == PersistentListenerMode.Int ? new object[] { m_Arguments.m_IntArgument } : new object[0];
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // A public instance method (or property setter) of that name.
        private MethodInfo FindMethod(Type type, Type[] types)
        {
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != m_MethodName)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != types.Length)
                {
                    continue;
                }
                bool match = true;
                for (int i = 0; i < ps.Length; i++)
                {
                    if (ps[i].ParameterType != types[i])
                    {
                        match = false;
                    }
                }
                if (match)
                {
                    return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    internal class PersistentCallGroup
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();
    }

    // Listeners added in code (runtime) and wired in data (persistent); Invoke calls the persistent ones
    // first, then the runtime ones, over a copy so listeners may add or remove listeners meanwhile.
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();
        private readonly List<Delegate> m_Runtime = new List<Delegate>();

        public void RemoveAllListeners()
        {
            m_Runtime.Clear();
        }

        internal void AddDelegate(Delegate call)
        {
            if (call != null)
            {
                m_Runtime.Add(call);
            }
        }

        internal void RemoveDelegate(Delegate call)
        {
            m_Runtime.RemoveAll(d => d.Equals(call));
        }

        internal Delegate[] RuntimeCalls()
        {
            return m_Runtime.ToArray();
        }

        internal void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.m_Calls.ToArray())
            {
                call.Invoke();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in RuntimeCalls())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (Delegate d in RuntimeCalls())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent();
            foreach (Delegate d in RuntimeCalls())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}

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

    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }

    public enum UnityEventCallState
    {
        Off,
        EditorAndRuntime,
        RuntimeOnly
    }

    // The fixed argument of a listener wired in a scene or prefab.
    [Serializable]
    internal class ArgumentCache
    {
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;
    }

    // A listener wired in a scene or prefab: a method of a target object, called by name.
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode;
        [SerializeField] internal ArgumentCache m_Arguments = new ArgumentCache();
        [SerializeField] internal UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;

        internal void Invoke(object[] eventArgs, Type[] eventTypes)
        {
            if (m_CallState == UnityEventCallState.Off || m_Target == null || string.IsNullOrEmpty(m_MethodName))
            {
                return;
            }
            object arg = null;
            Type[] types;
            switch (m_Mode)
            {
                case PersistentListenerMode.EventDefined:
                    types = eventTypes;
                    break;
                case PersistentListenerMode.Void:
                    types = Type.EmptyTypes;
                    break;
                case PersistentListenerMode.Object:
                    arg = m_Arguments.m_ObjectArgument;
                    types = null;
                    break;
                case PersistentListenerMode.Int:
                    arg = m_Arguments.m_IntArgument;
                    types = new[] { typeof(int) };
                    break;
                case PersistentListenerMode.Float:
                    arg = m_Arguments.m_FloatArgument;
                    types = new[] { typeof(float) };
                    break;
                case PersistentListenerMode.String:
                    arg = m_Arguments.m_StringArgument;
                    types = new[] { typeof(string) };
                    break;
                default:
                    arg = m_Arguments.m_BoolArgument;
                    types = new[] { typeof(bool) };
                    break;
            }
            MethodInfo method = FindMethod(m_Target.GetType(), types);
            Object target = m_Target;
            // The plain prefab form names an object ("@Path"): the listener is its component that has the method.
            if (method == null && m_Target is GameObject)
            {
                foreach (Component c in ((GameObject)m_Target).GetComponents<Component>())
                {
                    method = FindMethod(c.GetType(), types);
                    if (method != null)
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
            object[] args;
            if (m_Mode == PersistentListenerMode.EventDefined)
            {
                args = eventArgs;
            }
            else if (m_Mode == PersistentListenerMode.Void)
            {
                args = new object[0];
            }
            else
            {
                args = new[] { arg };
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // A public instance method (or property setter) of that name; types null means one Object-typed parameter.
        private MethodInfo FindMethod(Type type, Type[] types)
        {
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != m_MethodName)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (types == null)
                {
                    if (ps.Length == 1 && typeof(Object).IsAssignableFrom(ps[0].ParameterType))
                    {
                        return m;
                    }
                    continue;
                }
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

        // For the plain prefab/asset loader: wires target.methodName as Unity's inspector would.
        internal void AddPersistentCall(Object target, string methodName, PersistentListenerMode mode, object argument)
        {
            PersistentCall call = new PersistentCall();
            call.m_Target = target;
            call.m_MethodName = methodName;
            call.m_Mode = mode;
            if (argument is Object)
            {
                call.m_Arguments.m_ObjectArgument = (Object)argument;
            }
            else if (argument is int)
            {
                call.m_Arguments.m_IntArgument = (int)argument;
            }
            else if (argument is float)
            {
                call.m_Arguments.m_FloatArgument = (float)argument;
            }
            else if (argument is string)
            {
                call.m_Arguments.m_StringArgument = (string)argument;
            }
            else if (argument is bool)
            {
                call.m_Arguments.m_BoolArgument = (bool)argument;
            }
            m_PersistentCalls.m_Calls.Add(call);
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

        internal void InvokePersistent(object[] args, Type[] types)
        {
            foreach (PersistentCall call in m_PersistentCalls.m_Calls.ToArray())
            {
                call.Invoke(args, types);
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
            InvokePersistent(new object[0], Type.EmptyTypes);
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
            InvokePersistent(new object[] { arg0 }, new[] { typeof(T0) });
            foreach (Delegate d in RuntimeCalls())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 }, new[] { typeof(T0), typeof(T1) });
            foreach (Delegate d in RuntimeCalls())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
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
            InvokePersistent(new object[] { arg0, arg1, arg2 }, new[] { typeof(T0), typeof(T1), typeof(T2) });
            foreach (Delegate d in RuntimeCalls())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}

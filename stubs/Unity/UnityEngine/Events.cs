// Stand-in for UnityEngine.Events: UnityEvent keeps the scene's persistent calls (a target object, a method name and
// an optional fixed argument, as Unity serializes them) apart from the listeners added at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();

        protected abstract void ClearRuntime();
        public void RemoveAllListeners() => ClearRuntime();

        // A scene-wired call: target.method(args), or target.method(event argument) when no argument is fixed.
        internal void AddPersistent(Object target, string method, params object[] args) => persistent.Add((target, method, args));

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (var (target, method, args) in persistent.ToArray())
            {
                if (target == null) continue;
                object[] a = args.Length > 0 ? args : eventArgs;
                var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == method);
                // A method without parameters takes the call and drops the event's argument, as Unity's void listeners do.
                MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == a.Length) ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
                if (m != null && m.GetParameters().Length == 0) a = Array.Empty<object>();
                if (m == null)
                {
                    Debug.LogError($"Persistent call {target.GetType().Name}.{method} not found");
                    continue;
                }
                try
                {
                    m.Invoke(target, a);
                }
                catch (Exception e)
                {
                    StandIn.Engine.Fail(e);
                }
            }
        }

        internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (target, method, args) in persistent)
                copy.persistent.Add((target != null && map.TryGetValue(target, out Object t) ? t : target, method, args));
            return copy;
        }

        internal static void Run(Delegate[] listeners, params object[] args)
        {
            foreach (Delegate d in listeners)
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (Exception e)
                {
                    StandIn.Engine.Fail(e);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        protected override void ClearRuntime() => calls.Clear();

        public void Invoke()
        {
            InvokePersistent(Array.Empty<object>());
            Run(calls.ToArray());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        protected override void ClearRuntime() => calls.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            Run(calls.ToArray(), arg0);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace alroVel
{
    /// <summary>
    /// Event whose handlers are held weakly: a subscriber that is no longer referenced elsewhere
    /// is collected and silently dropped. A handler whose target is a compiler-made closure is
    /// held strongly, as nothing else keeps such a target alive.
    /// The operators accept a null left side, so a field that starts null can be subscribed to.
    /// </summary>
    /// <typeparam name="T">Delegate type of the handlers.</typeparam>
    public class dravivioWeakEvent<T> where T : Delegate
    {
        private class Entry
        {
            public WeakReference Target;
            public object StrongTarget;
            public bool IsStatic;
            public MethodInfo Method;

            public object GetTarget()
            {
                return StrongTarget ?? Target?.Target;
            }

            public bool IsAlive
            {
                get { return IsStatic || GetTarget() != null; }
            }
        }

        private readonly List<Entry> entries = new List<Entry>();

        public static dravivioWeakEvent<T> operator +(dravivioWeakEvent<T> weakEvent, T handler)
        {
            if (weakEvent == null)
                weakEvent = new dravivioWeakEvent<T>();
            if (handler == null)
                return weakEvent;

            lock (weakEvent.entries)
            {
                foreach (Delegate single in handler.GetInvocationList())
                {
                    Entry entry = new Entry() { Method = single.Method, IsStatic = single.Target == null };
                    if (!entry.IsStatic)
                    {
                        if (single.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                            entry.StrongTarget = single.Target;
                        else
                            entry.Target = new WeakReference(single.Target);
                    }
                    weakEvent.entries.Add(entry);
                }
            }
            return weakEvent;
        }

        public static dravivioWeakEvent<T> operator -(dravivioWeakEvent<T> weakEvent, T handler)
        {
            if (weakEvent == null || handler == null)
                return weakEvent;

            lock (weakEvent.entries)
            {
                foreach (Delegate single in handler.GetInvocationList())
                {
                    int index = weakEvent.entries.FindLastIndex(e => e.Method == single.Method && e.GetTarget() == single.Target);
                    if (index >= 0)
                        weakEvent.entries.RemoveAt(index);
                }
                weakEvent.entries.RemoveAll(e => !e.IsAlive);
            }
            return weakEvent;
        }

        /// <summary>
        /// Calls every live handler in the order of subscription with the given arguments.
        /// </summary>
        public void Invoke(params object[] args)
        {
            List<KeyValuePair<object, MethodInfo>> handlers = new List<KeyValuePair<object, MethodInfo>>();
            lock (entries)
            {
                entries.RemoveAll(e => !e.IsAlive);
                foreach (Entry entry in entries)
                    handlers.Add(new KeyValuePair<object, MethodInfo>(entry.GetTarget(), entry.Method));
            }

            foreach (var handler in handlers)
            {
                try
                {
                    handler.Value.Invoke(handler.Key, args);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}

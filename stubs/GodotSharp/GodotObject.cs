// Stand-in for the Godot engine (GodotSharp), so that the game's scripts run without the engine.
// Own code, written from the calls in src/: the object model with its signal table, Set and Get,
// and deferred calls, which SceneTree.RunFrame carries out.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Godot
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Delegate)]
    public sealed class SignalAttribute : Attribute { }

    public class GodotObject
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly Queue<Action> Deferred = new();
        private readonly Dictionary<StringName, List<Delegate>> _signals = new();
        private readonly Dictionary<StringName, object> _values = new();
        internal bool Freed;

        public class SignalName { }
        public class PropertyName { }

        public static bool IsInstanceValid(GodotObject instance) => instance != null && !instance.Freed;

        protected void AddSignalHandler(StringName signal, Delegate handler)
        {
            if (!_signals.TryGetValue(signal, out var handlers))
                _signals[signal] = handlers = new List<Delegate>();
            handlers.Add(handler);
        }

        protected void RemoveSignalHandler(StringName signal, Delegate handler)
        {
            if (_signals.TryGetValue(signal, out var handlers))
                handlers.Remove(handler);
        }

        public void EmitSignal(StringName signal, params object[] args)
        {
            if (!_signals.TryGetValue(signal, out var handlers))
                return;
            foreach (var handler in handlers.ToArray())
            {
                try
                {
                    handler.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    // A handler's exception leaves EmitSignal unwrapped and skips the handlers
                    // after it. The engine instead catches an exception thrown in a connected C#
                    // handler, logs it and goes on.
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>Sets the field or property of that name, private ones too, as a scene sets its
        /// exported fields; a name with no member is kept for Get.</summary>
        public void Set(StringName property, object value)
        {
            switch (FindMember(property))
            {
                case FieldInfo field:
                    field.SetValue(this, value);
                    break;
                case PropertyInfo member:
                    member.SetValue(this, value);
                    break;
                default:
                    _values[property] = value;
                    break;
            }
        }

        public object Get(StringName property) => FindMember(property) switch
        {
            FieldInfo field => field.GetValue(this),
            PropertyInfo member => member.GetValue(this),
            _ => _values.GetValueOrDefault(property),
        };

        public void SetDeferred(StringName property, object value) => Deferred.Enqueue(() => Set(property, value));

        public void CallDeferred(StringName method, params object[] args) =>
            Deferred.Enqueue(() => Find(type => type.GetMethod(method.ToString(), Members)).Invoke(this, args));

        private MemberInfo FindMember(StringName name) =>
            Find(type => (MemberInfo)type.GetField(name.ToString(), Members) ?? type.GetProperty(name.ToString(), Members));

        private T Find<T>(Func<Type, T> lookup) where T : class
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                if (lookup(type) is { } member)
                    return member;
            }
            return null;
        }
    }
}

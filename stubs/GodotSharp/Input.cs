// Stand-in for the Godot engine (GodotSharp): input actions, pressed and released by the host as the
// engine's input would. An action is just pressed during the one frame after its press.
using System.Collections.Generic;

namespace Godot
{
    public static class Input
    {
        private static readonly Dictionary<StringName, ulong> PressedOnFrame = new();
        internal static ulong Frame;

        public static void ActionPress(StringName action) => PressedOnFrame.TryAdd(action, Frame + 1);

        public static void ActionRelease(StringName action) => PressedOnFrame.Remove(action);

        public static bool IsActionJustPressed(StringName action) =>
            PressedOnFrame.TryGetValue(action, out var frame) && frame == Frame;

        public static Vector2 GetVector(StringName negativeX, StringName positiveX, StringName negativeY, StringName positiveY)
        {
            var vector = new Vector2(Strength(positiveX) - Strength(negativeX), Strength(positiveY) - Strength(negativeY));
            return vector.Length() > 1 ? vector.Normalized() : vector;
        }

        private static float Strength(StringName action) => PressedOnFrame.ContainsKey(action) ? 1 : 0;

        internal static void Release() => PressedOnFrame.Clear();
    }
}

// Stand-in for the Godot engine (GodotSharp): what the engine's entry into the game assembly,
// src/GodotPlugins/Game/Main.cs, calls. With no native engine there is nothing to resolve, set up or
// register, so these do no work and the entry point runs through them.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Godot.NativeInterop
{
    public enum godot_bool : byte
    {
        False = 0,
        True = 1
    }

    public static class NativeFuncs
    {
        public static void Initialize(IntPtr unmanagedCallbacks, int unmanagedCallbacksSize) { }
    }

    public class GodotDllImportResolver
    {
        public GodotDllImportResolver(IntPtr godotDllHandle) { }

        /// <summary>Zero leaves every library to the runtime's own search.</summary>
        public IntPtr OnResolveDllImport(string libraryName, Assembly assembly, DllImportSearchPath? searchPath) => IntPtr.Zero;
    }
}

namespace Godot.Bridge
{
    public struct ManagedCallbacks
    {
        public static void Create(IntPtr outManagedCallbacks) { }
    }

    public static class ScriptManagerBridge
    {
        public static void LookupScriptsInAssembly(Assembly assembly) { }
    }
}

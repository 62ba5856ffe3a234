/*
 * Exposes a native entry point that the host calls to start the game assembly: it routes Godot's
 * native imports to the given library handle, loads the unmanaged callbacks, fills the managed
 * callback table, then registers this assembly's scripts, reporting success or failure as a bool.
 */
using Godot;
using Godot.NativeInterop;
using System;
using System.Runtime.InteropServices;

namespace GodotPlugins.Game
{
    internal static class Main
    {
        [UnmanagedCallersOnly(EntryPoint = "godotsharp_game_main_init")]
        private static godot_bool InitializeFromGameProject(IntPtr godotDllHandle, IntPtr outManagedCallbacks, IntPtr unmanagedCallbacks, int unmanagedCallbacksSize)
        {
            // An exception escaping an UnmanagedCallersOnly method ends the process, so any
            // failure in these steps is printed to standard error and reported as False.
            try
            {
                NativeLibrary.SetDllImportResolver(typeof(global::Godot.GodotObject).Assembly, new GodotDllImportResolver(godotDllHandle).OnResolveDllImport);

                NativeFuncs.Initialize(unmanagedCallbacks, unmanagedCallbacksSize);

                global::Godot.Bridge.ManagedCallbacks.Create(outManagedCallbacks);

                global::Godot.Bridge.ScriptManagerBridge.LookupScriptsInAssembly(typeof(Main).Assembly);

                return godot_bool.True;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return godot_bool.False;
            }
        }
    }
}

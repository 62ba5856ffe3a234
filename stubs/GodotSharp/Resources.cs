// Stand-in for the Godot engine (GodotSharp): resources under res:// paths. A PackedScene is built
// from a function that makes its node tree, standing in for the .tscn file.
using System;
using System.Collections.Generic;

namespace Godot
{
    public class RefCounted : GodotObject { }

    public class Resource : RefCounted
    {
        public void TakeOverPath(string path) => ResourceLoader.Resources[path] = this;
    }

    public class Texture2D : Resource { }

    public class AudioStream : Resource { }

    public class PackedScene : Resource
    {
        private readonly Func<Node> _build;

        public PackedScene(Func<Node> build) => _build = build;

        public Node Instantiate() => _build();

        public T Instantiate<T>() where T : class => (T)(object)_build();
    }

    public static class ResourceLoader
    {
        internal static readonly Dictionary<string, Resource> Resources = new();

        public static T Load<T>(string path) where T : class => Resources.GetValueOrDefault(path) as T;
    }

    public class RandomNumberGenerator : RefCounted
    {
        private readonly Random _random = new();

        public int RandiRange(int from, int to) => _random.Next(from, to + 1);

        public float RandfRange(float from, float to) => from + _random.NextSingle() * (to - from);
    }
}

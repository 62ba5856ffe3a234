// Stand-in for the Godot engine (GodotSharp): the node tree and the SceneTree's frame, as the engine
// runs them. Own code, written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class Node : GodotObject
    {
        public enum ProcessModeEnum { Inherit, Always }

        public new class SignalName : GodotObject.SignalName
        {
            public static readonly StringName TreeExiting = "TreeExiting";
        }

        private readonly List<Node> _children = new();
        private Node _parent;
        private SceneTree _tree;
        private bool _readied;

        public StringName Name { get; set; }
        public ProcessModeEnum ProcessMode { get; set; }

        public event Action TreeExiting
        {
            add => AddSignalHandler(SignalName.TreeExiting, value);
            remove => RemoveSignalHandler(SignalName.TreeExiting, value);
        }

        public virtual void _Ready() { }
        public virtual void _Process(double delta) { }
        public virtual void _PhysicsProcess(double delta) { }
        public virtual void _ExitTree() { }

        public SceneTree GetTree() => _tree;
        public Node GetParent() => _parent;
        public List<Node> GetChildren() => _children.ToList();

        /// <summary>A child added under a node in the tree enters it with its subtree, then each node
        /// not yet readied gets _Ready, children first.</summary>
        public void AddChild(Node node)
        {
            var name = string.IsNullOrEmpty(node.Name?.ToString()) ? node.GetType().Name : node.Name.ToString();
            node.Name = name;
            // A clashing name gets 2, 3 and so on appended, and an unnamed node takes its type's
            // name. Godot, unless asked for a readable name, gives such a child a generated
            // @-marked name.
            for (var i = 2; _children.Any(child => child.Name == node.Name); i++)
                node.Name = name + i;
            // There is no check that the node has no parent already, where Godot refuses to add a
            // node that still has one.
            node._parent = this;
            _children.Add(node);
            if (_tree != null)
            {
                node.Enter(_tree);
                node.ReadySubtree();
            }
        }

        public void RemoveChild(Node node)
        {
            _children.Remove(node);
            node._parent = null;
            if (node._tree != null)
                node.Exit();
        }

        public Node GetNode(NodePath path)
        {
            var node = this;
            // Only child names and .. are followed. A path starting with / or holding . finds
            // nothing and gives null silently, where Godot resolves those paths and reports a
            // missing node as an error.
            foreach (var part in path.ToString().Split('/'))
                node = part == ".." ? node?._parent : node?._children.Find(child => child.Name == part);
            return node;
        }

        public NodePath GetPathTo(Node node)
        {
            var ancestors = new List<Node>();
            for (var up = this; up != null; up = up._parent)
                ancestors.Add(up);
            var down = new List<string>();
            for (; !ancestors.Contains(node); node = node._parent)
                down.Insert(0, node.Name.ToString());
            return string.Join("/", Enumerable.Repeat("..", ancestors.IndexOf(node)).Concat(down));
        }

        public void QueueFree()
        {
            if (!SceneTree.FreeQueue.Contains(this))
                SceneTree.FreeQueue.Add(this);
        }

        internal void Free()
        {
            _parent?.RemoveChild(this);
            MarkFreed();
        }

        private void MarkFreed()
        {
            Freed = true;
            _children.ForEach(child => child.MarkFreed());
        }

        internal void Enter(SceneTree tree)
        {
            _tree = tree;
            _children.ForEach(child => child.Enter(tree));
        }

        private void ReadySubtree()
        {
            foreach (var child in _children.ToArray())
                child.ReadySubtree();
            if (!_readied)
            {
                _readied = true;
                _Ready();
            }
        }

        private void Exit()
        {
            foreach (var child in _children.ToArray())
                child.Exit();
            _ExitTree();
            EmitSignal(SignalName.TreeExiting);
            _tree = null;
        }

        internal void Collect(List<Node> nodes)
        {
            nodes.Add(this);
            _children.ForEach(child => child.Collect(nodes));
        }

        internal bool CanProcess()
        {
            if (!_tree.Paused)
                return true;
            for (var node = this; node != null; node = node._parent)
            {
                if (node.ProcessMode != ProcessModeEnum.Inherit)
                    return node.ProcessMode == ProcessModeEnum.Always;
            }
            return false;
        }
    }

    public class Window : Node { }

    public class SceneTreeTimer : RefCounted
    {
        public new class SignalName : RefCounted.SignalName
        {
            public static readonly StringName Timeout = "Timeout";
        }

        public double TimeLeft { get; set; }

        public event Action Timeout
        {
            add => AddSignalHandler(SignalName.Timeout, value);
            remove => RemoveSignalHandler(SignalName.Timeout, value);
        }
    }

    public class SceneTree : GodotObject
    {
        internal static readonly List<Node> FreeQueue = new();
        private readonly List<SceneTreeTimer> _timers = new();
        private string _nextScene;
        private bool _quit;

        /// <summary>A new tree is a fresh start of the engine: no input held, nothing queued.</summary>
        public SceneTree()
        {
            Input.Release();
            Deferred.Clear();
            FreeQueue.Clear();
            Root = new Window { Name = "root" };
            Root.Enter(this);
        }

        public Window Root { get; }
        public Node CurrentScene { get; set; }
        public bool Paused { get; set; }
        internal double PhysicsStep { get; private set; }

        public SceneTreeTimer CreateTimer(double timeSec)
        {
            var timer = new SceneTreeTimer { TimeLeft = timeSec };
            _timers.Add(timer);
            return timer;
        }

        public void ChangeSceneToFile(string path) => _nextScene = path;

        public void Quit() => _quit = true;

        /// <summary>Runs one frame of delta seconds; true once Quit has been called.</summary>
        public bool RunFrame(double delta)
        {
            Input.Frame++;
            PhysicsStep = delta;
            // Physics runs once per frame with the frame's own delta, where Godot steps physics at
            // its fixed physics rate, apart from the frame rate.
            foreach (var node in Processing())
                node._PhysicsProcess(delta);
            foreach (var node in Processing())
                node._Process(delta);
            foreach (var timer in _timers.ToArray())
            {
                timer.TimeLeft -= delta;
                if (timer.TimeLeft <= 0)
                {
                    _timers.Remove(timer);
                    timer.EmitSignal(SceneTreeTimer.SignalName.Timeout);
                }
            }
            while (Deferred.Count > 0)
                Deferred.Dequeue()();
            while (FreeQueue.Count > 0)
            {
                var node = FreeQueue[0];
                FreeQueue.RemoveAt(0);
                node.Free();
            }
            if (_nextScene != null)
            {
                CurrentScene?.Free();
                CurrentScene = ResourceLoader.Load<PackedScene>(_nextScene).Instantiate();
                _nextScene = null;
                Root.AddChild(CurrentScene);
            }
            return _quit;
        }

        private IEnumerable<Node> Processing()
        {
            var nodes = new List<Node>();
            Root.Collect(nodes);
            return nodes.Where(node => node.GetTree() == this && node.CanProcess());
        }
    }
}

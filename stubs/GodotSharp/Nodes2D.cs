// Stand-in for the Godot engine (GodotSharp): the 2D, physics, audio and animation nodes that the
// game's scripts use. There are no physics, audio or animation servers: bodies move only by
// MoveAndSlide, with no collisions, and the host emits the signals those servers would.
using System;
using System.Collections.Generic;

namespace Godot
{
    /// <summary>
    /// Camera2D limits default to 0 in this stub. In Godot they default to -10000000 and 10000000,
    /// so a limit left unset here is not open.
    /// </summary>
    public class CanvasItem : Node
    {
        public bool Visible { get; set; } = true;
    }

    public class CanvasLayer : Node { }

    public class Control : CanvasItem
    {
        public Vector2 Scale { get; set; } = Vector2.One;
    }

    public class ColorRect : Control { }

    /// <summary>Global transforms compose the parent Node2D's position and rotation; scale is
    /// ignored.</summary>
    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; } = Vector2.One;

        public float RotationDegrees
        {
            get => Rotation * 180 / Mathf.Pi;
            set => Rotation = value * Mathf.Pi / 180;
        }

        public Vector2 GlobalPosition
        {
            get => GetParent() is Node2D parent ? parent.GlobalPosition + Position.Rotated(parent.GlobalRotation) : Position;
            set => Position = GetParent() is Node2D parent ? (value - parent.GlobalPosition).Rotated(-parent.GlobalRotation) : value;
        }

        public float GlobalRotation
        {
            get => (GetParent() is Node2D parent ? parent.GlobalRotation : 0) + Rotation;
            set => Rotation = value - (GetParent() is Node2D parent ? parent.GlobalRotation : 0);
        }
    }

    public class Sprite2D : Node2D
    {
        public Texture2D Texture { get; set; }
        public Vector2 Offset { get; set; }
    }

    public class AnimatedSprite2D : Node2D { }

    public class Camera2D : Node2D
    {
        public int LimitLeft { get; set; }
        public int LimitRight { get; set; }
        public int LimitTop { get; set; }
        public int LimitBottom { get; set; }
    }

    public class CollisionShape2D : Node2D
    {
        public new class PropertyName : Node2D.PropertyName
        {
            public static readonly StringName Disabled = "Disabled";
        }

        public bool Disabled { get; set; }
    }

    public class CollisionObject2D : Node2D
    {
        public new class SignalName : Node2D.SignalName
        {
            public static readonly StringName BodyEntered = "BodyEntered";
        }
    }

    public class Area2D : CollisionObject2D
    {
        public event Action<Node2D> BodyEntered
        {
            add => AddSignalHandler(SignalName.BodyEntered, value);
            remove => RemoveSignalHandler(SignalName.BodyEntered, value);
        }
    }

    public class PhysicsBody2D : CollisionObject2D
    {
        private readonly List<PhysicsBody2D> _collisionExceptions = new();

        /// <summary>
        /// Here, a body that is not a PhysicsBody2D makes the cast throw. Godot instead reports an
        /// error and adds no exception.
        /// </summary>
        public void AddCollisionExceptionWith(Node body) => _collisionExceptions.Add((PhysicsBody2D)body);

        public List<PhysicsBody2D> GetCollisionExceptions() => new(_collisionExceptions);
    }

    public class CharacterBody2D : PhysicsBody2D
    {
        public Vector2 Velocity { get; set; }

        public void MoveAndSlide() => GlobalPosition += Velocity * (float)GetTree().PhysicsStep;
    }

    public class RigidBody2D : PhysicsBody2D
    {
        public Vector2 LinearVelocity { get; set; }

        public event Action<Node> BodyEntered
        {
            add => AddSignalHandler(SignalName.BodyEntered, value);
            remove => RemoveSignalHandler(SignalName.BodyEntered, value);
        }
    }

    public class AudioStreamPlayer : Node
    {
        public new class SignalName : Node.SignalName
        {
            public static readonly StringName Finished = "Finished";
        }

        public AudioStream Stream { get; set; }
        public bool Playing { get; private set; }

        public event Action Finished
        {
            add => AddSignalHandler(SignalName.Finished, value);
            remove => RemoveSignalHandler(SignalName.Finished, value);
        }

        public void Play() => Playing = true;
        public void Stop() => Playing = false;
    }

    public class AudioStreamPlayer2D : Node2D
    {
        /// <summary>
        /// Play does nothing in this stub. Godot's AudioStreamPlayer2D starts playback and sets
        /// Playing, and this stub has no Playing.
        /// </summary>
        public void Play() { }
    }

    public class AnimationPlayer : Node
    {
        public new class SignalName : Node.SignalName
        {
            public static readonly StringName AnimationFinished = "AnimationFinished";
        }

        public string CurrentAnimation { get; private set; } = "";

        public event Action<StringName> AnimationFinished
        {
            add => AddSignalHandler(SignalName.AnimationFinished, value);
            remove => RemoveSignalHandler(SignalName.AnimationFinished, value);
        }

        /// <summary>
        /// Any name is recorded here, even one with no animation. Godot's AnimationPlayer refuses
        /// such a name with an error.
        /// </summary>
        public void Play(StringName name) => CurrentAnimation = name.ToString();
    }

    public class AnimationTree : Node { }

    public class AnimationNodeOneShot
    {
        public enum OneShotRequest { None, Fire }
    }
}

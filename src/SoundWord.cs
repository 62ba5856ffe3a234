/*
 * Sprite that takes a random texture and a random tilt and is shifted along Direction. Once its
 * lifetime passes, it plays the End animation and frees itself when that animation finishes.
 */
using Godot;
using System;

public partial class SoundWord : Sprite2D
{
	public Vector2 Direction { get; set; }

	[Export]
	private Texture2D[] _textures;

	[Export]
	private float _minimumRotationDegrees;
	[Export]
	private float _maximumRotationDegrees;

	[Export]
	private double _lifetime = 0.5;

	[Export]
	private AnimationPlayer _animationPlayer;

	[Export]
	private float _offset = 250;
	private double _elapsedTime;

	public override void _Ready()
	{
		base._Ready();

		// Direction is read only here, so it must be set before the node enters the tree; (1, 0)
		// with offset 250 shifts the image 250 pixels right.
		Offset = Direction * _offset;

		if ((_textures?.Length ?? 0) > 0)
			Texture = _textures[Random.Shared.NextInt64(_textures.Length)];

		// Picks a linear value in [min, max): with 0 and 30, a random 0.5 gives 15 degrees.
		RotationDegrees = _minimumRotationDegrees + (Random.Shared.NextSingle() * (_maximumRotationDegrees - _minimumRotationDegrees));

		_animationPlayer.AnimationFinished += (animation) => { if (animation == "End") QueueFree(); };
	}

	public override void _Process(double delta)
	{
		base._Process(delta);
		// This early return, together with the check below, makes End play only once, on the frame
		// where elapsed time first exceeds the lifetime.
		if (_elapsedTime > _lifetime)
			return;

		_elapsedTime += delta;

		if (_elapsedTime > _lifetime)
			_animationPlayer.Play("End");
	}
}

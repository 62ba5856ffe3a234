/*
 * Fires projectiles on a repeating cycle: each pattern entry holds an angle in degrees (X), a
 * speed (Y) and a cycle time (Z). _Process fires every entry whose time the clock crossed this
 * frame; once disabled, the gun finishes its running cycle, then resets and idles.
 */
using Godot;

public partial class BasicGun : Node2D
{
	[Export] private PackedScene _projectile;
	[Export] private Vector3[] _pattern;
	[Export] private float _clockLength;
	[Export] private Node2D _fireFrom;
	[Export] private Node _attacker;

	private double _currentClock = 0;

	public bool Enabled { get; set; } = false;

	private void Shoot(float rotation, float speed)
	{
		// Create projectile
		var direction = Vector2.Right.Rotated(rotation * Mathf.Pi / 180 + GlobalRotation);
		var projectile = (RigidBody2D)_projectile.Instantiate();
		if (projectile is IAttack projectileInterface)
		{
			if (_attacker is ICanBeHurt attackerImplementation)
			{
				projectileInterface.Attacker = attackerImplementation;
			}
		}

		// Added as a sibling, so the projectile does not move with the gun afterwards.
		GetParent().AddChild(projectile);
		projectile.GlobalPosition = _fireFrom?.GlobalPosition ?? GlobalPosition;
		projectile.LinearVelocity = direction * speed;
	}

	public override void _Process(double delta)
	{
		base._Process(delta);
		if (!Enabled && _currentClock == 0) return;
		var previousClock = _currentClock;
		_currentClock += delta;
		if (_currentClock > _clockLength)
		{
			// Entries from the previous time up to the clock length still belong to the cycle that ends here.
			foreach (var vector in _pattern)
			{
				if (previousClock <= vector.Z && _clockLength >= vector.Z)
				{
					Shoot(vector.X, vector.Y);
				}
			}
			if (!Enabled)
			{
				_currentClock = 0;
				return;
			}
			// Wraps both times into the next cycle, e.g. length 1, previous 0.95, current 1.05
			// become -0.05 and 0.05, so entries at Z from 0 to 0.05 fire below.
			previousClock -= _clockLength;
			_currentClock -= _clockLength;
		}
		foreach (var vector in _pattern)
		{
			if (previousClock <= vector.Z && _currentClock >= vector.Z)
			{
				Shoot(vector.X, vector.Y);
			}
		}
	}
}

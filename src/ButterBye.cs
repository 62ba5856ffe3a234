/*
 * Wanders randomly: every 50 to 150 physics frames it picks a new random direction and a speed of
 * 50 to 150, moves against that direction, and frees itself on any hit.
 */
using Godot;

public partial class ButterBye : CharacterBody2D, ICanBeHurt
{
	private float _speed = 100f;
	[Export] private AnimatedSprite2D _sprite;

	private Vector2 _direction;
	private RandomNumberGenerator _rng = new RandomNumberGenerator();
	private int _directionTimeout;

	public void Ouch(IAttack attack)
	{
		QueueFree();
	}

	public override void _PhysicsProcess(double delta)
	{
		if (_directionTimeout <= 0)
		{
			// Gen a new direction
			_directionTimeout = _rng.RandiRange(50, 150);
			_direction = new Vector2(_rng.RandfRange(-1, 1), _rng.RandfRange(-1, 1));
			_speed = _rng.RandfRange(50, 150);

			var sign = Mathf.Sign(_direction.X);
			// A zero X keeps the previous facing.
			if (sign != 0)
			{
				_sprite.Scale = new Vector2(sign, 1);
			}
		}

		_directionTimeout--;

		Velocity = -_speed * _direction;

		MoveAndSlide();
	}
}

/*
 * Physics projectile that hurts ICanBeHurt bodies it touches, except its attacker, and frees
 * itself after about three seconds or on a hit when DeleteOnHit is set.
 */
using Godot;

public partial class RigidBodyAttack : RigidBody2D, IAttack
{
	public ICanBeHurt Attacker { get; set; }

	[Export]
	public int Damage { get; private set; } = 1;
	[Export]
	public bool DeleteOnHit { get; private set; } = true;

	private double _lifeTime = 3;

	public override void _Ready()
	{
		base._Ready();

		BodyEntered += (body) =>
		{
			if (body is ICanBeHurt i && i != Attacker)
			{
				i.Ouch(this);
				if (DeleteOnHit)
					QueueFree();
			}
		};

		// Attacker must be assigned before the node enters the tree, because the collision
		// exception is only added here.
		if (Attacker is PhysicsBody2D p)
			AddCollisionExceptionWith(p);
	}

	public override void _Process(double delta)
	{
		base._Process(delta);

		// The check runs before the decrement, so the node is freed on the frame after the
		// lifetime reaches zero.
		if (_lifeTime <= 0)
			QueueFree();

		_lifeTime -= delta;
	}
}

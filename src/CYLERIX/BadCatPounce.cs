/*
 * Hurts each ICanBeHurt body that enters this area, subscribing the handler in _Ready and removing
 * it in _ExitTree.
 */
using Godot;

namespace CYLERIX;

public partial class BadCatPounce : Area2D, IAttack
{
	public ICanBeHurt Attacker { get; set; }
	public int Damage { get; private set; } = 1;

	private void HandleCollision(Node2D body)
	{
		// Skips non-hurtable bodies, the attacker itself and every BadCat.
		if (body is not ICanBeHurt i || i == Attacker || i is BadCat)
			return;

		i.Ouch(this);
	}

	public override void _Ready()
	{
		base._Ready();

		BodyEntered += HandleCollision;
	}

	public override void _ExitTree()
	{
		base._ExitTree();

		BodyEntered -= HandleCollision;
	}
}

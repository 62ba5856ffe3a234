/*
 * Damages, by calling Ouch, each hurtable body that enters this area, except its own Attacker and
 * any BadCat.
 */
using Godot;

public partial class TailSwipe : Area2D, IAttack
{
    public int Damage { get; private set; } = 1;

    public ICanBeHurt Attacker { get; set; }

    public override void _Ready()
    {
        BodyEntered += (body) =>
        {
            if (body is ICanBeHurt target && target != Attacker && !(body is BadCat))
            {
                target.Ouch(this);
            }
        };
    }

    public override void _Process(double delta)
    {
    }
}

/*
 * Calls Ouch on each hurtable body that enters this area, except the one set as Attacker.
 */
using Godot;

public partial class AreaAttack : Area2D, IAttack
{
    [Export] public int Damage { get; private set; } = 1;
    public ICanBeHurt Attacker { get; set; }
    
    public override void _Ready()
    {
        base._Ready();
        BodyEntered += (body) =>
        {
            if (body is ICanBeHurt hurtable)
            {
                // This check keeps an attack from hitting the body that owns it.
                if (hurtable != Attacker)
                {
                    hurtable.Ouch(this);
                }
            }
        };
    }
}

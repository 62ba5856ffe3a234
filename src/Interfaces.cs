/*
 * Damage contracts: an attack exposes its damage and attacker, and anything hurtable receives
 * attacks through Ouch.
 */
using Godot;

public interface IAttack
{
    int Damage
    {
        get;
    }
    ICanBeHurt Attacker { get; set; }
}
public interface ICanBeHurt
{
    void Ouch(IAttack attack);
}

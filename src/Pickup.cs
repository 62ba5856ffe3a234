/*
 * Frees itself when a player character enters, after notifying Main and that player.
 */
using Godot;

public partial class Pickup : Area2D
{
	public override void _Ready()
	{
        base._Ready();
        BodyEntered += (body) =>
        {
            if (body is PlayerCharacter p)
            {
                Main.Instance.ItemPickedUp(this);
                p.Pickup(this);
                // Deferred deletion keeps this node valid during the calls above.
                QueueFree();
            }
        };
    }
}

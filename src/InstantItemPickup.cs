using Godot;

public partial class InstantItemPickup : Pickup
{
	[Export] private int _amount = 1;

	public void Effect(PlayerCharacter player)
	{
		// The health setter caps the sum at MaxHealth.
		player.CurrentHealth += _amount;
	}
}

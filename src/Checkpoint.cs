/*
 * When the player enters this area, it plays the save animation, refills the player's health, then
 * calls SaveState.
 */
using Godot;

public partial class Checkpoint : Area2D
{
	[Export] private AnimationPlayer _animationPlayer;

	public override void _Ready()
	{
		base._Ready();
		BodyEntered += (body) =>
		{
			if (body is PlayerCharacter player)
			{
				_animationPlayer.Play("Saved");
				player.CurrentHealth = PlayerCharacter.MaxHealth;
				Main.Instance.SaveState();
			}
		};
	}
}

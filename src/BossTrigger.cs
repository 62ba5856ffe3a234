/*
 * Starts the boss fight when a body named PlayerCharacter first enters: wakes the boss, enables a
 * wall and swaps to boss music.
 */
using Godot;

public partial class BossTrigger : Area2D
{
	[Export] private PlayerCharacter _playerCharacter;
	[Export] private BossTofu _bossTofu;
	[Export] private CollisionShape2D _bossWall;
	[Export] private AudioStreamPlayer _musicPlayer;
	[Export] private AudioStream _bossMusic;

	private bool _triggered = false;
	public override void _Ready()
	{
		_triggered = false;
		
		BodyEntered += body =>
		{
			if (body.Name == "PlayerCharacter" && !_triggered)
			{
				_triggered = true;
				_playerCharacter.BossZoom();
				_bossTofu.Wake();
				// Deferred because collision state can't change during a physics callback.
				_bossWall.SetDeferred(CollisionShape2D.PropertyName.Disabled, false);
				_musicPlayer.Stop();
				_musicPlayer.Stream = _bossMusic;
				_musicPlayer.Play();
			}
		};
	}

	public override void _Process(double delta)
	{
	}
}

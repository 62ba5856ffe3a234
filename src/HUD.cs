using Godot;

public partial class HUD : CanvasLayer
{
	[Export] private HealthBar _playerHealthBar;
	[Export] private HealthBar _bossHealthBar;

	public void RegisterPlayer(PlayerCharacter player)
	{
		_playerHealthBar.MaxHealth = PlayerCharacter.MaxHealth;
		_playerHealthBar.UpdateHealthBar(player.CurrentHealth);
		player.CurrentHealthChanged += _playerHealthBar.UpdateHealthBar;
		// A new player means a fresh level, where the boss is not awake yet.
		_bossHealthBar.Visible = false;
	}

	public void RegisterBoss(BossTofu boss)
	{
		_bossHealthBar.MaxHealth = boss.MaxHealth;
		_bossHealthBar.Visible = true;
		_bossHealthBar.Reset();
		_bossHealthBar.UpdateHealthBar(boss.CurrentHealth);
		boss.Hurt += _bossHealthBar.UpdateHealthBar;
	}
}

/*
 * Draws health as two horizontally scaled bars: the front bar drops at once on damage, and the
 * trailing bar starts following one second later, both moving toward their targets at one full
 * width per second.
 */
using Godot;

public partial class HealthBar : Control
{
	[Export] private ColorRect _healthBar;
	[Export] private ColorRect _previousHealthBar;
	public int MaxHealth { get; set; }
	private float _previousHealthBarDestination = 1f;
	public float HealthBarDestination { get; set; } = 1f;

	public override void _Process(double delta)
	{
		base._Process(delta);
		if (_previousHealthBarDestination != _previousHealthBar.Scale.X)
		{
			_previousHealthBar.Scale = new Vector2(Mathf.MoveToward(_previousHealthBar.Scale.X, _previousHealthBarDestination, (float)delta), 1);
		}
		if (HealthBarDestination != _healthBar.Scale.X)
		{
			_healthBar.Scale = new Vector2(Mathf.MoveToward(_healthBar.Scale.X, HealthBarDestination, (float)delta), 1);
		}
	}

	public void Reset()
	{
		_previousHealthBar.Scale = new Vector2(0, 1);
		_healthBar.Scale = new Vector2(0, 1);
	}

	public void UpdateHealthBar(int newValue)
	{
		// Update the health bar
		float percent = newValue / (float)MaxHealth;
		// Drops show immediately; rises are animated by _Process.
		if (percent < _healthBar.Scale.X)
		{
			_healthBar.Scale = new Vector2(percent, 1);
		}

		HealthBarDestination = percent;
		// Each call captures its own percent, so the last timer to fire sets the trailing target.
		GetTree().CreateTimer(1).Timeout += () =>
		{
			_previousHealthBarDestination = percent;
		};
	}
}

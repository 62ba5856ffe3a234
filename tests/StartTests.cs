/*
 * Starts on the title screen, because the base constructor is told not to start, and checks the
 * start sequence and the entry point.
 */
using Godot;
using Godot.NativeInterop;
using Xunit;

public class StartTests : GameTest
{
	public StartTests() : base(started: false) { }

	[Fact]
	public void StartShowsJunoThenLoadsTheLevelWithItsPlayerOnTheHUD()
	{
		var juno = Game.Level<Sprite2D>("Juno");

		// Start shows Juno and plays Woof at once, but the level replaces the Start scene only
		// after 0.1 seconds.
		Game.Tap("start");

		Assert.True(juno.Visible);
		Assert.True(Game.Level<AudioStreamPlayer>("Woof").Playing);
		Assert.IsType<Start>(Game.Tree.CurrentScene);
		Game.Run(0.1);
		Assert.Equal("Level", Game.Tree.CurrentScene.Name.ToString());
		Assert.Same(Game.Tree.Root.GetNode("Main/HUD"), Main.Instance.HUD);
		var bar = (HealthBar)Main.Instance.HUD.GetNode("PlayerHealthBar");
		Assert.Equal(PlayerCharacter.MaxHealth, bar.MaxHealth);
		Assert.Equal(1f, bar.HealthBarDestination);
		Game.Player.CurrentHealth = 4;
		Assert.Equal(0.8f, bar.HealthBarDestination);
	}

	[Fact]
	public void EntryPointReturnsTrue() => Assert.Equal(godot_bool.True, Scenes.CallEntryPoint());
}

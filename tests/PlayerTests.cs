/*
 * Drives the player character with input actions, elapsed time and Host.Touch contacts. It then
 * checks position, health, animation-tree parameters and HUD nodes, reading private members by
 * name through Get. Each test begins in a started level.
 */
using CYLERIX;
using Godot;
using Xunit;
using static Godot.GodotObject;

/// <summary>The player's jobs, driven by actions, frames and contacts.</summary>
public class PlayerTests : GameTest
{
	private PlayerCharacter Player => Game.Player;
	private AnimationTree AnimationTree => (AnimationTree)Player.Get("_animationTree");

	/// <summary>
	/// A frame runs after the touch, so the pickup is already freed when this returns.
	/// </summary>
	private void TakeWeapon(string name = "WeaponPickup")
	{
		Host.Touch(Game.Level<WeaponPickup>(name), Player);
		Game.Run(Host.Frame);
	}

	[Fact]
	public void WalkMovesAtSpeedFlipsTheSpriteAndAnAttackRootsThePlayer()
	{
		// Half a second of walking left from X 0 ends at -0.5 times Speed, with the sprite flipped
		// to -1 on X and the Walk blend at 1.
		Input.ActionPress("left");
		Game.Run(0.5);

		Assert.Equal(-0.5f * PlayerCharacter.Speed, Player.GlobalPosition.X, 0.01f);
		Assert.Equal(new Vector2(-1, 1), ((Sprite2D)Player.Get("_sprite")).Scale);
		Assert.Equal(1f, AnimationTree.Get("parameters/Walk/blend_amount"));
		Input.ActionRelease("left");
		TakeWeapon();
		var from = Player.GlobalPosition;
		Game.Tap("attack");
		Game.Hold("right", 0.2);
		Assert.Equal(from, Player.GlobalPosition);
	}

	[Fact]
	public void DodgeFreesAnAttackTurnsFiresShowsStaminaHasACooldownAndRolls()
	{
		var staminaOutline = (ColorRect)Player.Get("_staminaOutline");
		TakeWeapon();
		Game.Tap("attack");
		var melee = Child<PlayerMelee>(Player);
		// Dodging while up is held frees the swing and turns the facing to -Pi/2, which is up
		// because Godot's Y grows downward. It also fires the Dodge one-shot.
		Input.ActionPress("up");
		Game.Tap("dodge");
		Input.ActionRelease("up");

		Assert.False(IsInstanceValid(melee));
		Assert.Equal(-Mathf.Pi / 2, ((Node2D)Player.Get("_facing")).Rotation, 0.001f);
		Assert.Equal((int)AnimationNodeOneShot.OneShotRequest.Fire, AnimationTree.Get("parameters/Dodge/request"));
		Assert.True(staminaOutline.Visible);
		// Half a second in, the stamina bar is 0.4 to 0.6 wide. A second dodge then leaves the
		// request at None, and by 1.1 seconds the outline hides.
		Game.Run(0.5);
		Assert.InRange(((ColorRect)Player.Get("_staminaBar")).Scale.X, 0.4f, 0.6f);
		AnimationTree.Set("parameters/Dodge/request", (int)AnimationNodeOneShot.OneShotRequest.None);
		Game.Tap("dodge");
		Assert.Equal((int)AnimationNodeOneShot.OneShotRequest.None, AnimationTree.Get("parameters/Dodge/request"));
		Game.Run(0.6);
		Assert.False(staminaOutline.Visible);
		// Forcing the dodging flag moves the player up by 0.5 times RollSpeed over half a second,
		// along the upward facing.
		Player.Set("_dodging", true);
		var from = Player.GlobalPosition;
		Game.Run(0.5);
		Assert.Equal(-0.5f * PlayerCharacter.RollSpeed, Player.GlobalPosition.Y - from.Y, 0.01f);
	}

	[Fact]
	public void AttackSwingsTheWeaponThatHurtsOthersThenEnds()
	{
		Game.Tap("attack");
		Assert.Null(Child<PlayerMelee>(Player));
		TakeWeapon();
		// Holding down for a frame faces the player down, so the swing is rotated Pi/2.
		Game.Hold("down", Host.Frame);

		Game.Tap("attack");

		var melee = Child<PlayerMelee>(Player);
		Assert.Equal(Mathf.Pi / 2, melee.Rotation, 0.001f);
		Assert.Equal(1f, AnimationTree.Get("parameters/Attack/blend_amount"));
		Assert.NotNull(Child<SoundWord>(Game.Tree.Root));
		var cat = Game.Level<BadCat>("BadCat");
		// The swing takes the cat to 1 health but spares the player. 0.35 seconds later the swing
		// is gone and the blend is back to 0.
		Host.Touch(melee, cat);
		Host.Touch(melee, Player);
		Assert.Equal(1, cat.Health);
		Assert.Equal(PlayerCharacter.MaxHealth, Player.CurrentHealth);
		Game.Run(0.35);
		Assert.False(IsInstanceValid(melee));
		Assert.Equal(0f, AnimationTree.Get("parameters/Attack/blend_amount"));
	}

	[Fact]
	public void BarkPutsAWordAlongTheFacingThatEndsAfterItsLifetime()
	{
		Game.Hold("left", Host.Frame);

		// Facing left, the bark's word sits on the player with a -250 offset on X.
		Game.Tap("bark");

		var word = Child<SoundWord>(Game.Tree.Root);
		Assert.Equal(Player.GlobalPosition, word.GlobalPosition);
		Assert.Equal(-250, word.Offset.X, 0.01f);
		// After 0.6 seconds the word plays End. It stays until AnimationFinished for End is
		// emitted and a frame runs.
		Game.Run(0.6);
		var animationPlayer = (AnimationPlayer)word.Get("_animationPlayer");
		Assert.Equal("End", animationPlayer.CurrentAnimation);
		Assert.True(IsInstanceValid(word));
		animationPlayer.EmitSignal(AnimationPlayer.SignalName.AnimationFinished, (StringName)"End");
		Game.Run(Host.Frame);
		Assert.False(IsInstanceValid(word));
	}

	[Fact]
	public void WeaponPickupsAreTakenByThePlayerEquippedFirstAndCycled()
	{
		var pickup = Game.Level<WeaponPickup>("WeaponPickup");
		Host.Touch(pickup, Game.Level<BadCat>("BadCat"));
		Assert.Empty(Player.Weapons);
		int? changed = null;
		Player.WeaponChanged += index => changed = index;

		TakeWeapon();

		var stick = Assert.Single(Player.Weapons);
		Assert.Equal(("Stick", pickup.Sprite.Texture, Scenes.Melee), (stick.Title, stick.Texture, stick.Weapon));
		Assert.Same(stick, Player.CurrentWeapon);
		Assert.Same(stick.Texture, ((Sprite2D)Player.Get("_weaponSprite")).Texture);
		Assert.Equal(0, changed);
		Assert.False(IsInstanceValid(pickup));
		// A second weapon does not change the current one. Next and previous cycle through the
		// weapons with wrap-around, reporting the new index through WeaponChanged.
		TakeWeapon("WeaponPickup2");
		Assert.Same(stick, Player.CurrentWeapon);
		Game.Tap("next_weapon");
		Assert.Equal(("Ball", 1), (Player.CurrentWeapon.Title, changed));
		Game.Tap("next_weapon");
		Assert.Same(stick, Player.CurrentWeapon);
		Game.Tap("prev_weapon");
		Assert.Equal("Ball", Player.CurrentWeapon.Title);
	}

	[Fact]
	public void TreatsHealUpToMaxHealth()
	{
		Player.CurrentHealth = 3;
		Host.Touch(Game.Level<InstantItemPickup>("Treat"), Player);
		Assert.Equal(4, Player.CurrentHealth);
		Player.CurrentHealth = PlayerCharacter.MaxHealth;
		Host.Touch(Game.Level<InstantItemPickup>("Treat2"), Player);
		Assert.Equal(PlayerCharacter.MaxHealth, Player.CurrentHealth);
	}

	[Fact]
	public void HitsHurtWithInvulnerabilityAndDeathPausesAllButMain()
	{
		var bar = (ColorRect)Main.Instance.HUD.GetNode("PlayerHealthBar/HealthBar");
		// One hit drops health to 4 and the bar to 0.8, and a hit one second later does nothing.
		// After 2.1 seconds, a hit at 1 health pauses the tree and freezes movement until restart.
		Hit(Player);
		Assert.Equal(4, Player.CurrentHealth);
		Assert.Equal(0.8f, bar.Scale.X);
		Game.Run(1);
		Hit(Player);
		Assert.Equal(4, Player.CurrentHealth);

		Game.Run(1.1);
		Player.CurrentHealth = 1;
		Hit(Player);
		Assert.True(Game.Tree.Paused);
		var at = Player.GlobalPosition;
		Game.Hold("right", 0.5);
		Assert.Equal(at, Player.GlobalPosition);
		Game.Tap("restart");
		Assert.False(Game.Tree.Paused);
		Assert.Equal(PlayerCharacter.MaxHealth, Player.CurrentHealth);
	}

	[Fact]
	public void RestartReturnsToTheCheckpointWithTheSavedWeapons()
	{
		// Restarting before any checkpoint brings the pickup back and empties the weapons.
		TakeWeapon();
		Game.Tap("restart");
		Assert.NotNull(Game.Level<WeaponPickup>("WeaponPickup"));
		Assert.Empty(Player.Weapons);

		TakeWeapon();
		Game.Hold("right", 0.5);
		Player.CurrentHealth = 2;
		// The checkpoint refills health. After restart, what was taken before it stays taken, what
		// was taken after it returns, and the player is back at the saved spot.
		Host.Touch(Game.Level<Checkpoint>("Checkpoint"), Player);
		Assert.Equal(PlayerCharacter.MaxHealth, Player.CurrentHealth);
		Host.Touch(Game.Level<InstantItemPickup>("Treat"), Player);
		var saved = Player.GlobalPosition;
		Game.Hold("down", 0.5);
		Game.Tap("restart");
		Game.Run(Host.Frame);

		Assert.Equal(saved, Player.GlobalPosition);
		Assert.Null(Game.Tree.CurrentScene.GetNode("WeaponPickup"));
		Assert.NotNull(Game.Tree.CurrentScene.GetNode("Treat"));
		Assert.Equal("Stick", Assert.Single(Player.Weapons).Title);
		Assert.Equal("Stick", Player.CurrentWeapon.Title);
	}

	[Fact]
	public void QuitEndsTheTree()
	{
		Game.Tap("quit");
		Assert.True(Game.Quit);
	}
}

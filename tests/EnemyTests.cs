/*
 * Runs the enemies, the boss fight and the attack bodies through Host. Run, Hold and Tap advance
 * time and input, Host.Touch emits the contact a physics server would, and private members are
 * read by name through Get. GameTest has already started the game, so level nodes are found by
 * name. Hit throws a hairball that has no attacker.
 */
using System.Linq;
using CYLERIX;
using Godot;
using Xunit;
using static Godot.GodotObject;

/// <summary>The enemies' and the boss's jobs, with contacts emitted as the physics would.</summary>
public class EnemyTests : GameTest
{
	private PlayerCharacter Player => Game.Player;
	private BossTofu Boss => Game.Level<BossTofu>("BossTofu");

	/// <summary>
	/// Gives the last name passed to Play on the AnimationPlayer held in the named member. The stub
	/// plays nothing, so this is the requested animation.
	/// </summary>
	private static string Playing(GodotObject owner, string animationPlayer) =>
		((AnimationPlayer)owner.Get(animationPlayer)).CurrentAnimation;

	/// <summary>
	/// Runs one frame after the player's touch because some of the trigger's effects appear only
	/// after a frame, such as the boss wall's shape being enabled again.
	/// </summary>
	private void WakeBoss()
	{
		Host.Touch(Game.Level<BossTrigger>("BossTrigger"), Player);
		Game.Run(Host.Frame);
	}

	[Fact]
	public void BadCatWakesWigglesPouncesAndIsStunnedThenFreedByHits()
	{
		var cat = Game.Level<BadCat>("BadCat");
		// Half a second of walking right leaves the cat asleep, and one more frame wakes it.
		Game.Hold("right", 0.5);
		Assert.False(cat.Awake);
		Game.Hold("right", Host.Frame);
		Assert.True(cat.Awake);

		// One frame after the cat comes within 500 units, its sprite is squashed to 0.8 on Y. The
		// pounce appears only after a further 1.1 seconds.
		Game.RunUntil(() => cat.GlobalPosition.DistanceTo(Player.GlobalPosition) < 500);
		Game.Run(Host.Frame);
		Assert.Equal(0.8f, ((Sprite2D)cat.Get("_sprite")).Scale.Y);
		Assert.Null(Child<BadCatPounce>(cat));
		Game.Run(1.1);
		var pounce = Child<BadCatPounce>(cat);
		Assert.Same(cat, pounce.Attacker);
		// This second cat is never added to the tree. The pounce leaves it at 2 health but drops
		// the player to 4.
		var otherCat = Scenes.BadCat.Instantiate<BadCat>();
		Host.Touch(pounce, otherCat);
		Host.Touch(pounce, Player);
		Assert.Equal(2, otherCat.Health);
		Assert.Equal(4, Player.CurrentHealth);

		// The first hit removes the pounce and sends the cat off at four times BadCat.Speed. The
		// second hit frees it.
		Hit(cat);
		Game.Run(Host.Frame);
		Assert.False(IsInstanceValid(pounce));
		Assert.Equal(4 * BadCat.Speed, cat.Velocity.Length(), 0.01f);
		Hit(cat);
		Game.Run(Host.Frame);
		Assert.False(IsInstanceValid(cat));
	}

	[Fact]
	public void BadCatWithGunsWakesApproachesAndShootsAtThePlayer()
	{
		var cat = Game.Level<BadCatWithGuns>("BadCatWithGuns");
		var gun = (BasicGun)cat.GetNode("Gun");
		var from = cat.GlobalPosition;
		// At 550 units to the left the cat stays put. At 450 it closes in and, after 1.5 seconds,
		// holds about 300 units away.
		Player.GlobalPosition = from + new Vector2(-550, 0);
		Game.Run(0.5);
		Assert.Equal(from, cat.GlobalPosition);

		Player.GlobalPosition = from + new Vector2(-450, 0);
		Game.Run(1.5);

		Assert.Equal(300f, cat.GlobalPosition.DistanceTo(Player.GlobalPosition), 5f);
		Assert.True(gun.Enabled);
		// With the player to the left the gun faces Pi radians, so its shot flies at -800 on X.
		Assert.Equal(Mathf.Pi, gun.GlobalRotation, 0.01f);
		var shot = Child<RigidBodyAttack>(cat);
		Assert.Same(cat, shot.Attacker);
		Assert.Equal(-800, shot.LinearVelocity.X, 0.1f);
		var before = cat.GetChildren();
		Game.Run(3, 0.75);
		Assert.Equal(3, cat.GetChildren().Except(before).OfType<RigidBodyAttack>().Count());
		Player.GlobalPosition = cat.GlobalPosition + new Vector2(-2000, 0);
		before = cat.GetChildren();
		Game.Run(2);
		Assert.False(gun.Enabled);
		Assert.Empty(cat.GetChildren().Except(before).OfType<RigidBodyAttack>());
		Hit(cat);
		Game.Run(Host.Frame);
		Assert.False(IsInstanceValid(cat));
	}

	[Fact]
	public void ShooterFiresEachPatternEntryOnceACycle()
	{
		// Over two seconds the shooter gives four shots: two upward, since Godot's Y grows
		// downward, and two rightward. The later run adds six.
		var level = Game.Tree.CurrentScene;
		var before = level.GetChildren();

		Game.Run(2);

		var shots = level.GetChildren().Except(before).OfType<RigidBodyAttack>().ToList();
		Assert.Equal(4, shots.Count);
		Assert.Equal(2, shots.Count(shot => shot.LinearVelocity.Y < -599));
		Assert.Equal(2, shots.Count(shot => shot.LinearVelocity.X > 599));
		before = level.GetChildren();
		Game.Run(3, 0.75);
		Assert.Equal(6, level.GetChildren().Except(before).OfType<RigidBodyAttack>().Count());
	}

	[Fact]
	public void RigidBodyAttackSparesItsAttackerHurtsOthersAndExpires()
	{
		// The cat's own hairball lists the cat as a collision exception, so the cat's touch harms
		// neither of them. The player's touch drops health to 4 and frees the hairball, and the
		// untouched hairball expires within 3 seconds.
		var cat = Game.Level<BadCat>("BadCat");
		var hairball = Throw(cat);
		var unused = Throw();

		Assert.Contains(cat, hairball.GetCollisionExceptions());
		Host.Touch(hairball, cat);
		Game.Run(Host.Frame);
		Assert.Equal(2, cat.Health);
		Assert.True(IsInstanceValid(hairball));
		Host.Touch(hairball, Player);
		Game.Run(Host.Frame);
		Assert.Equal(4, Player.CurrentHealth);
		Assert.False(IsInstanceValid(hairball));
		Game.Run(3);
		Assert.False(IsInstanceValid(unused));
	}

	[Fact]
	public void ButterByeWandersUntilHit()
	{
		var butterBye = Game.Level<ButterBye>("ButterBye");
		var from = butterBye.GlobalPosition;
		Game.Run(0.5);
		Assert.NotEqual(from, butterBye.GlobalPosition);
		Hit(butterBye);
		Game.Run(Host.Frame);
		Assert.False(IsInstanceValid(butterBye));
	}

	[Fact]
	public void BossTriggerStartsTheFightOnceForThePlayerOnly()
	{
		var trigger = Game.Level<BossTrigger>("BossTrigger");
		var bossBar = (HealthBar)Main.Instance.HUD.GetNode("BossHealthBar");
		var music = Game.Level<AudioStreamPlayer>("Music");
		var wall = Game.Level<CollisionShape2D>("BossWall");
		// A cat's touch does nothing. Only the player's touch sets the camera limits, zooms the
		// camera and shows the boss bar full.
		Host.Touch(trigger, Game.Level<BadCat>("BadCat"));
		Assert.False(bossBar.Visible);

		Host.Touch(trigger, Player);

		var camera = (Camera2D)Player.Get("_camera");
		Assert.Equal((3700, 8500, -1800, 800), (camera.LimitLeft, camera.LimitRight, camera.LimitTop, camera.LimitBottom));
		Assert.Equal("BossZoom", Playing(Player, "_cameraAnimationPlayer"));
		Assert.True(bossBar.Visible);
		Assert.Equal((Boss.MaxHealth, 1f), (bossBar.MaxHealth, bossBar.HealthBarDestination));
		// The wall's shape is disabled right after the touch and enabled again once a frame runs.
		Assert.True(wall.Disabled);
		Game.Run(Host.Frame);
		Assert.False(wall.Disabled);
		Assert.Same(Scenes.BossMusic, music.Stream);
		Assert.True(music.Playing);
		music.Stop();
		Host.Touch(trigger, Player);
		Assert.False(music.Playing);
	}

	[Fact]
	public void BossPlaysThenGetsSickAndVomitsVolleysOfHairballs()
	{
		var head = Boss.GetNode("Head");
		int Hairballs() => head.GetChildren().OfType<RigidBodyAttack>().Count(hairball => hairball.Attacker == Boss);
		WakeBoss();
		Assert.Equal("Playing", Playing(Boss, "_headAnimationPlayer"));
		// Timeline after waking: Playing until 5.1 seconds, then Sick with no hairballs. Three
		// seconds on it plays Vomit with 5 hairballs, has 9 after one more second, and plays
		// Playing again after 9 more.
		Game.Run(5.1);
		Assert.Equal("Sick", Playing(Boss, "_headAnimationPlayer"));
		Assert.Equal(0, Hairballs());
		Game.Run(3);
		Assert.Equal("Vomit", Playing(Boss, "_headAnimationPlayer"));
		Assert.Equal(5, Hairballs());
		Game.Run(1);
		Assert.Equal(9, Hairballs());
		Game.Run(9);
		Assert.Equal("Playing", Playing(Boss, "_headAnimationPlayer"));
	}

	[Fact]
	public void BossHissesForHelpAtHalfAndAQuarterAndDiesAtZero()
	{
		var boss = Boss;
		var bossBar = (HealthBar)Main.Instance.HUD.GetNode("BossHealthBar");
		var level = Game.Tree.CurrentScene;
		WakeBoss();
		// From 21 health, one hit sends the bar toward 0.5, and the next frame plays Hiss with two
		// BadCats awake. From 11, two gun cats wake. From 1, the bar heads to 0, DeadTofu shows,
		// the music stops and the boss is freed a frame later.
		boss.CurrentHealth = 21;
		Hit(boss);
		Assert.Equal(0.5f, bossBar.HealthBarDestination);
		Game.Run(Host.Frame);
		Assert.Equal("Hiss", Playing(boss, "_headAnimationPlayer"));
		Assert.Equal(2, level.GetChildren().OfType<BadCat>().Count(cat => cat.Awake));

		boss.CurrentHealth = 11;
		Hit(boss);
		Game.Run(Host.Frame);
		Assert.Equal(2, level.GetChildren().OfType<BadCatWithGuns>().Count(cat => (bool)cat.Get("_awake")));

		boss.CurrentHealth = 1;
		Hit(boss);
		Assert.Equal(0f, bossBar.HealthBarDestination);
		Assert.True(Game.Level<Sprite2D>("DeadTofu").Visible);
		Assert.False(Game.Level<AudioStreamPlayer>("Music").Playing);
		Game.Run(Host.Frame);
		Assert.False(IsInstanceValid(boss));
	}

	[Fact]
	public void TofuTailLiftsAndSwipesThePlayerButNotItsOwnSide()
	{
		var tail = Boss.GetNode("Tail");
		Game.Run(Host.Frame);
		Assert.Equal("Lift", Playing(tail, "_animationPlayer"));
		Game.Run(3);
		Assert.Equal("Idle", Playing(tail, "_animationPlayer"));
		Player.GlobalPosition = ((Node2D)tail).GlobalPosition + new Vector2(0, 300);
		Game.Run(2);
		Assert.Equal("Swipe", Playing(tail, "_animationPlayer"));

		var swipe = (TailSwipe)tail.GetNode("TailSwipe");
		Host.Touch(swipe, Boss);
		Host.Touch(swipe, Game.Level<BadCat>("BadCat"));
		Host.Touch(swipe, Player);
		Assert.Equal(Boss.MaxHealth, Boss.CurrentHealth);
		Assert.Equal(2, Game.Level<BadCat>("BadCat").Health);
		Assert.Equal(4, Player.CurrentHealth);
	}

	[Fact]
	public void AHitBelowZeroHealthStillKillsThePlayer()
	{
		// At 1 health, a hairball given 2 damage through Set takes the player below zero, and the
		// tree still pauses.
		Player.CurrentHealth = 1;
		var hairball = Throw();
		hairball.Set(nameof(RigidBodyAttack.Damage), 2);
		Host.Touch(hairball, Player);
		Assert.True(Game.Tree.Paused);
	}

	[Fact]
	public void PersistSoundOutlivesItsSourceUntilItFinishes()
	{
		// TreatSound lives under the root, so it outlives the Treat. Only a Finished signal,
		// emitted by hand because the stub plays nothing, lets a frame free it.
		var sound = (PersistSound)Game.Tree.Root.GetNode("TreatSound");
		Host.Touch(Game.Level<InstantItemPickup>("Treat"), Player);
		Game.Run(Host.Frame);
		Assert.Null(Game.Tree.CurrentScene.GetNode("Treat"));
		Assert.True(IsInstanceValid(sound));
		sound.EmitSignal(AudioStreamPlayer.SignalName.Finished);
		Game.Run(Host.Frame);
		Assert.False(IsInstanceValid(sound));
	}
}

// The engine's part for the stand-in build: the game's scenes built as their .tscn files would be
// (nodes, names, and exported fields set with Set), the start of the game, and the call into its
// entry point. Art and sounds are blank placeholders.
using System;
using System.Reflection;
using CYLERIX;
using Godot;
using Godot.NativeInterop;

public static class Scenes
{
	/// <summary>
	/// These scenes are shared: SoundWord is stored by both the melee and the player, and Hairball
	/// by the gun, the shooter and the boss's head.
	/// </summary>
	public static readonly PackedScene SoundWord = new(BuildSoundWord);
	public static readonly PackedScene Melee = new(BuildMelee);
	public static readonly PackedScene Hairball = new(() => new RigidBodyAttack { Name = "Hairball" });
	public static readonly PackedScene BadCat = new(BuildBadCat);
	public static readonly PackedScene BadCatWithGuns = new(BuildBadCatWithGuns);
	public static readonly AudioStream BossMusic = new();

	/// <summary>Starts the game as the engine does: puts the scenes under their res:// paths, adds
	/// Main under the root as the autoload, and makes the start scene the current scene.</summary>
	public static SceneTree Launch()
	{
		// Both paths are taken over before any node joins the tree. AddChild under the root runs
		// _Ready at once, so any load of either path from there must already find it.
		new PackedScene(BuildHUD).TakeOverPath("res://Prefabs/HUD/HUD.tscn");
		new PackedScene(BuildLevel).TakeOverPath("res://Scenes/Main.tscn");
		// The new tree clears the input, deferred calls and free queue left in static state by any
		// earlier tree.
		var tree = new SceneTree();
		// Main is added first, so it is readied before any node of the start scene exists.
		tree.Root.AddChild(new Main { Name = "Main" });
		var start = new Start { Name = "Start" };
		// Add returns its child, so each node is parented and stored in Start's exported field in
		// one step; Juno starts hidden.
		start.Set("_juno", Add(start, new Sprite2D { Name = "Juno", Visible = false }));
		start.Set("_player", Add(start, new AudioStreamPlayer { Name = "Woof" }));
		// CurrentScene is set before the AddChild that readies Start, so Start's _Ready can
		// already find itself as the tree's current scene.
		tree.CurrentScene = start;
		tree.Root.AddChild(start);
		return tree;
	}

	/// <summary>Calls godotsharp_game_main_init through its function pointer, as the engine does.</summary>
	public static unsafe godot_bool CallEntryPoint()
	{
		// The game assembly's GodotPlugins.Game.Main type is found by reflection, and its
		// non-public static InitializeFromGameProject method is taken as the entry.
		var method = typeof(Main).Assembly.GetType("GodotPlugins.Game.Main")
			.GetMethod("InitializeFromGameProject", BindingFlags.NonPublic | BindingFlags.Static);
		// The method is called through an unmanaged function pointer of its signature (three
		// pointers and a size), with every argument zero.
		var entry = (delegate* unmanaged<IntPtr, IntPtr, IntPtr, int, godot_bool>)method.MethodHandle.GetFunctionPointer();
		return entry(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0);
	}

	/// <summary>
	/// Returns the child so a node can be added and stored in one expression. A child added under a
	/// parent outside the tree is not readied until the whole subtree joins the tree.
	/// </summary>
	private static T Add<T>(Node parent, T child) where T : Node
	{
		parent.AddChild(child);
		return child;
	}

	private static Node BuildHUD()
	{
		var hud = new HUD { Name = "HUD" };
		// Each pair names a bar node and the HUD field that gets it. The inner HealthBar name is
		// what Program reads as PlayerHealthBar/HealthBar.
		foreach (var (name, export) in new[] { ("PlayerHealthBar", "_playerHealthBar"), ("BossHealthBar", "_bossHealthBar") })
		{
			var bar = Add(hud, new HealthBar { Name = name });
			bar.Set("_previousHealthBar", Add(bar, new ColorRect { Name = "PreviousHealthBar" }));
			bar.Set("_healthBar", Add(bar, new ColorRect { Name = "HealthBar" }));
			hud.Set(export, bar);
		}
		return hud;
	}

	private static Node BuildSoundWord()
	{
		var word = new SoundWord { Name = "SoundWord" };
		word.Set("_textures", new[] { new Texture2D() });
		word.Set("_minimumRotationDegrees", -15f);
		word.Set("_maximumRotationDegrees", 15f);
		word.Set("_animationPlayer", Add(word, new AnimationPlayer()));
		return word;
	}

	private static Node BuildMelee()
	{
		var melee = new PlayerMelee { Name = "PlayerMelee" };
		melee.Set("_soundWord", SoundWord);
		return melee;
	}

	private static PlayerCharacter BuildPlayer()
	{
		var player = new PlayerCharacter { Name = "PlayerCharacter" };
		player.Set("_sprite", Add(player, new Sprite2D { Name = "Sprite" }));
		var facing = Add(player, new Node2D { Name = "Facing" });
		player.Set("_facing", facing);
		// WeaponSprite goes under Facing rather than straight under the player. StaminaBar goes
		// under StaminaOutline, which starts hidden.
		player.Set("_weaponSprite", Add(facing, new Sprite2D { Name = "WeaponSprite" }));
		player.Set("_animationTree", Add(player, new AnimationTree()));
		player.Set("_colourAnimationPlayer", Add(player, new AnimationPlayer { Name = "ColourAnimationPlayer" }));
		var staminaOutline = Add(player, new ColorRect { Name = "StaminaOutline", Visible = false });
		player.Set("_staminaOutline", staminaOutline);
		player.Set("_staminaBar", Add(staminaOutline, new ColorRect { Name = "StaminaBar" }));
		player.Set("_camera", Add(player, new Camera2D()));
		player.Set("_cameraAnimationPlayer", Add(player, new AnimationPlayer { Name = "CameraAnimationPlayer" }));
		player.Set("_barkWord", SoundWord);
		return player;
	}

	private static Node BuildBadCat()
	{
		var cat = new BadCat { Name = "BadCat" };
		cat.Set("_sprite", Add(cat, new Sprite2D()));
		// The pounce scene is built inline; Program finds its instances among the cat's children
		// by type.
		cat.Set("_badCatPounceScene", new PackedScene(() => new BadCatPounce { Name = "BadCatPounce" }));
		cat.Set("_animationPlayer", Add(cat, new AnimationPlayer()));
		cat.Set("_colourAnimationPlayer", Add(cat, new AnimationPlayer { Name = "ColourAnimationPlayer" }));
		return cat;
	}

	private static Node BuildBadCatWithGuns()
	{
		var cat = new BadCatWithGuns { Name = "BadCatWithGuns" };
		cat.Set("_sprite", Add(cat, new Sprite2D()));
		var gun = Add(cat, new BasicGun { Name = "Gun" });
		gun.Set("_projectile", Hairball);
		gun.Set("_pattern", new[] { new Vector3(0, 800, 0.5f) });
		gun.Set("_clockLength", 1f);
		gun.Set("_fireFrom", Add(gun, new Node2D { Name = "Muzzle", Position = new Vector2(50, 0) }));
		gun.Set("_attacker", cat);
		cat.Set("_guns", new[] { gun });
		return cat;
	}

	/// <summary>The level: the player, two weapons, two treats, a checkpoint and cats, then the boss arena
	/// around (6100, -500) behind its trigger.</summary>
	private static Node BuildLevel()
	{
		var level = new Node2D { Name = "Level" };
		var player = Add(level, BuildPlayer());

		// The two rounds give a Stick at (300, 0) and a Ball at (300, -400), each with a Treat at
		// x -300. The second WeaponPickup and Treat clash by name, and AddChild renames them
		// WeaponPickup2 and Treat2, so GetNode("WeaponPickup") finds the Stick.
		foreach (var (title, y) in new[] { ("Stick", 0), ("Ball", -400) })
		{
			var weapon = Add(level, new WeaponPickup { Name = "WeaponPickup", Position = new Vector2(300, y) });
			weapon.Set("Title", title);
			weapon.Set("Sprite", Add(weapon, new Sprite2D { Texture = new Texture2D() }));
			weapon.Set("Weapon", Melee);
			var treat = Add(level, new InstantItemPickup { Name = "Treat", Position = new Vector2(-300, y) });
			Add(treat, new PersistSound { Name = "TreatSound" });
		}
		var checkpoint = Add(level, new Checkpoint { Name = "Checkpoint", Position = new Vector2(700, 0) });
		checkpoint.Set("_animationPlayer", Add(checkpoint, new AnimationPlayer()));

		// Both cats come from their scenes and get the player through public fields, not through
		// Set.
		var cat = Add(level, BadCat.Instantiate<BadCat>());
		cat.Position = new Vector2(1000, 0);
		cat.playerCharacter = player;
		var gunCat = Add(level, BadCatWithGuns.Instantiate<BadCatWithGuns>());
		gunCat.Position = new Vector2(2000, 1500);
		gunCat._playerCharacter = player;
		var butterBye = Add(level, new ButterBye { Name = "ButterBye", Position = new Vector2(-600, -600) });
		butterBye.Set("_sprite", Add(butterBye, new AnimatedSprite2D()));
		var shooter = Add(level, new Shooter { Name = "Shooter", Position = new Vector2(3000, -1500) });
		shooter.Set("_projectile", Hairball);
		shooter.Set("_pattern", new[] { new Vector3(0, 600, 0), new Vector3(90, 600, 0.5f) });
		shooter.Set("_clockLength", 1f);

		// One Music node serves as both the boss's _music and the trigger's _musicPlayer.
		var music = Add(level, new AudioStreamPlayer { Name = "Music", Stream = new AudioStream() });
		// DeadTofu sits hidden on the boss's spot and is handed to the boss as _deadSprite.
		var deadTofu = Add(level, new Sprite2D { Name = "DeadTofu", Position = new Vector2(6100, -700), Visible = false });
		var boss = Add(level, new BossTofu { Name = "BossTofu", Position = new Vector2(6100, -700) });
		var head = Add(boss, new TofuHead { Name = "Head", Position = new Vector2(0, -200) });
		head.Set("_attacker", boss);
		head._hairball = Hairball;
		head.Set("_hairballSound", Add(head, new AudioStreamPlayer2D()));
		var tail = Add(boss, new TofuTail { Name = "Tail", Position = new Vector2(400, 150) });
		tail.Set("_attacker", boss);
		tail.Set("_animationPlayer", Add(tail, new AnimationPlayer()));
		tail.Set("_playerCharacter", player);
		tail.Set("_tailSwipe", Add(tail, new TailSwipe { Name = "TailSwipe" }));
		boss.Set("_playerCharacter", player);
		boss.Set("_head", head);
		// This AnimationPlayer is a child of the head but is stored on the boss.
		boss.Set("_headAnimationPlayer", Add(head, new AnimationPlayer()));
		boss.Set("_colourAnimationPlayer", Add(boss, new AnimationPlayer { Name = "ColourAnimationPlayer" }));
		boss.Set("_badCat", BadCat);
		boss.Set("_badCatWithGun", BadCatWithGuns);
		boss.Set("_reowr", Add(boss, new AudioStreamPlayer2D { Name = "Reowr" }));
		boss.Set("_deadSprite", deadTofu);
		boss.Set("_music", music);

		var trigger = Add(level, new BossTrigger { Name = "BossTrigger", Position = new Vector2(3800, -500) });
		trigger.Set("_playerCharacter", player);
		trigger.Set("_bossTofu", boss);
		// BossWall is a child of the level, not of the trigger. It starts disabled at (3700,
		// -500), left of the trigger at (3800, -500).
		trigger.Set("_bossWall", Add(level, new CollisionShape2D { Name = "BossWall", Position = new Vector2(3700, -500), Disabled = true }));
		trigger.Set("_musicPlayer", music);
		trigger.Set("_bossMusic", BossMusic);
		return level;
	}
}

/*
 * Runs a boss that stays inert until Wake is called. Each frame it then cycles its head through
 * playing, sick and vomit states, using one shared countdown timer and a cooldown between
 * hairballs. Damage arrives through Ouch, which lowers health, emits Hurt, and frees the node once
 * health reaches zero or below. Crossing half and then a quarter of maximum health each triggers a
 * one-time hiss that summons two enemies below and to either side: plain ones first, armed ones
 * second.
 */
using Godot;

public partial class BossTofu : CharacterBody2D, ICanBeHurt
{
	public const float Speed = 20.0f;
	private bool _awake = false;
	private bool _firstHiss = false;
	private bool _secondHiss = false;

	[Export] private CharacterBody2D _playerCharacter;
	[Export] private AnimationPlayer _headAnimationPlayer;
	[Export] private AnimationPlayer _colourAnimationPlayer;

	[Export] private PackedScene _badCat;
	[Export] private PackedScene _badCatWithGun;

	[Export] private Node2D _head;

	[Export] private AudioStreamPlayer2D _reowr;
	[Export] private Sprite2D _deadSprite;
	[Export] private AudioStreamPlayer _music;
	
	public int CurrentHealth = 40;
	public int MaxHealth = 40;

	[Signal]
	public delegate void HurtEventHandler(int health);
	
	public enum HeadState
	{
		Idle,
		Happy,
		Playing,
		Sick,
		Vomit,
		Hiss
	};

	private HeadState _headState = HeadState.Happy;

	private double _hairballCooldown = 0.0f;
	private double _headStateTimer = 0.0f;
	
	public override void _Ready()
	{
		base._Ready();

		_headAnimationPlayer.Play("Happy");
	}

	public override void _Process(double delta)
	{
		base._Process(delta);

		if (!_awake)
		{
			return;
		}

		// Skipped while vomiting, so a vomit runs its full time first; with MaxHealth 40 the
		// integer division gives 20.
		if (!_firstHiss && _headState != HeadState.Vomit && CurrentHealth <= MaxHealth / 2)
		{
			_firstHiss = true;
			_headState = HeadState.Hiss;
			_headAnimationPlayer.Play("Hiss");

			_reowr.Play();

			_headStateTimer = 2.0f;
			var badCat = _badCat.Instantiate<BadCat>();
			badCat.playerCharacter = _playerCharacter;
			GetParent().AddChild(badCat);
			badCat.Position = GlobalPosition + new Vector2(1200.0f, 1200.0f);
			badCat.Wake();
			var badCat2 = _badCat.Instantiate<BadCat>();
			badCat2.playerCharacter = _playerCharacter;
			GetParent().AddChild(badCat2);
			badCat2.Position = GlobalPosition + new Vector2(-1200.0f, 1200.0f);
			badCat2.Wake();
		}

		// One hit that drops health past both thresholds can fire both hisses in the same frame.
		// The first sets the flag this check needs and leaves the state as Hiss, not Vomit; 40 / 4
		// is 10.
		if (_firstHiss && !_secondHiss && _headState != HeadState.Vomit && CurrentHealth <= MaxHealth / 4)
		{
			_secondHiss = true;
			_headState = HeadState.Hiss;
			_headAnimationPlayer.Play("Hiss");

			_reowr.Play();

			_headStateTimer = 2.0f;
			var badCat = _badCatWithGun.Instantiate<BadCatWithGuns>();
			GetParent().AddChild(badCat);
			badCat._playerCharacter = _playerCharacter;
			badCat.Position = GlobalPosition + new Vector2(1200.0f, 1200.0f);
			badCat.Wake();
			var badCat2 = _badCatWithGun.Instantiate<BadCatWithGuns>();
			badCat2._playerCharacter = _playerCharacter;
			GetParent().AddChild(badCat2);
			badCat2.Position = GlobalPosition + new Vector2(-1200.0f, 1200.0f);
			badCat2.Wake();
		}

		if (_headState == HeadState.Idle)
		{
			_headState = HeadState.Happy;
			_headAnimationPlayer.Play("Happy");
		}

		// The cooldown only counts down while it is positive. Once it reaches zero, a happy or
		// playing head turns sick for three seconds.
		if (_hairballCooldown <= 0.0f)
		{
			if (_headState == HeadState.Happy || _headState == HeadState.Playing)
			{
				_headState = HeadState.Sick;
				_headAnimationPlayer.Play("Sick");
				_headStateTimer = 3.0f;
			}
		}
		else
		{
			_hairballCooldown -= delta;
		}

		// Every state shares this timer, and it is reduced at the end of each frame, so this waits
		// out the three seconds set when sickness began.
		if (_headState == HeadState.Sick && _headStateTimer <= 0.0f)
		{
			_headState = HeadState.Vomit;
			_headAnimationPlayer.Play("Vomit");
			if (_head is TofuHead head)
			{
				head.Vomit();
			}

			_headStateTimer = 10.0f;
		}

		// Leaving vomit or hiss restarts the 15-second hairball cooldown; Idle becomes Happy on
		// the next frame.
		if ((_headState == HeadState.Vomit || _headState == HeadState.Hiss) && _headStateTimer <= 0.0f)
		{
			_headState = HeadState.Idle;
			_headAnimationPlayer.Play("RESET");
			_hairballCooldown = 15.0f;
		}
		
		// Happy lasts one frame before becoming Playing. The four-second timer is never checked
		// for Playing, so Playing ends only when the hairball cooldown runs out.
		if (_headState == HeadState.Happy)
		{
			_headState = HeadState.Playing;
			_headAnimationPlayer.Play("Playing");
			_headStateTimer = 4.0f;
		}

		_headStateTimer -= delta;
	}

	public void Wake()
	{
		_awake = true;
		// Gives five seconds before the first hairball.
		_hairballCooldown = 5.0f;
		Main.Instance.HUD.RegisterBoss(this);
	}

	public void Ouch(IAttack attack)
	{
		CurrentHealth -= attack.Damage;
		EmitSignal(SignalName.Hurt, CurrentHealth);
		_colourAnimationPlayer.Play("Owie");
		// Hurt is emitted before this check, so listeners also receive zero or negative health.
		if (CurrentHealth <= 0)
		{
			_deadSprite.Visible = true;
			_music.Stop();
			QueueFree();
		}
	}
}

/*
 * Drives the player body: _Process reads one-shot inputs to spawn an attack scene, start a roll,
 * fire a bark word and cycle weapons, while _PhysicsProcess turns held movement, an active attack
 * or the exported _dodging flag into velocity. Health and weapon changes pass through property
 * setters that emit signals. _currentAttack is shared state: while it is set, new attacks are
 * blocked and the body stands still, and it is cleared when the attack node leaves the tree. Ouch
 * applies damage and starts an invulnerability timer that _Process counts down.
 */
using Godot;
using System;
using System.Collections.Generic;
using CYLERIX;

public partial class PlayerCharacter : CharacterBody2D, ICanBeHurt
{
	public const int MaxHealth = 5;
	public List<WeaponData> Weapons { get; private set; } = new(); 
	public WeaponData CurrentWeapon{
		get => _currentWeapon;
		set{
			_currentWeapon = value;
			_weaponSprite.Texture = value.Texture;
			// The signal carries a list position, so a weapon not in Weapons is reported as -1.
			EmitSignal(SignalName.WeaponChanged, Weapons.IndexOf(value));
		}
	}
	public int CurrentHealth{
		get => _currentHealth;
		set{
			// Only the upper bound is clamped. The signal fires before the field is stored, so a
			// listener reading CurrentHealth during it sees the old value.
			if(value > MaxHealth)
				value = MaxHealth;
			EmitSignal(SignalName.CurrentHealthChanged, value);
			_currentHealth = value;
		}
	}
	int _currentHealth = MaxHealth;
	[Export] AnimationTree _animationTree;
	[Export] AnimationPlayer _colourAnimationPlayer;
	[Export] Node2D _facing;
	[Export] Sprite2D _sprite, _weaponSprite;
	[Export] ColorRect _staminaOutline, _staminaBar;
	[Export] Camera2D _camera;
	[Export] AnimationPlayer _cameraAnimationPlayer;
	[Export] PackedScene _barkWord;
	/// <summary>
	/// While true, _PhysicsProcess moves along _facing at RollSpeed instead of reading input;
	/// nothing in this class sets it.
	/// </summary>
	[Export] bool _dodging;

	public const float Speed = 600;
	public const float RollSpeed = 1000;
	public const double IFrames = 2;
	public const double RollCooldown = 1;
	double _currentIFrames, _currentRollCooldown;
	bool _bossZoom;

	public override void _Ready(){
		base._Ready();
		Main.Instance.RegisterPlayer(this);
	}
	public override void _Process(double delta)
	{
		base._Process(delta);
		
		if(_currentIFrames > 0){
			_currentIFrames -= delta;
			if(_currentIFrames <= 0){
				_colourAnimationPlayer.Play("RESET");
			}
		}
		if(_currentRollCooldown > 0){
			// t is the remaining fraction: with 0.25 s left of a 1 s cooldown, the bar is drawn at
			// quarter width.
			var t = _currentRollCooldown/RollCooldown;
			_staminaBar.Scale = new Vector2((float)t, 1);
			_currentRollCooldown -= delta;
			if(_currentRollCooldown <= 0){
				_staminaOutline.Visible = false;
			}
		}
		
		//Attack
		if(Input.IsActionJustPressed("attack") && CurrentWeapon != null && _currentAttack == null){
			_currentAttack = CurrentWeapon.Weapon.Instantiate<Node2D>();
			if(_currentAttack is IAttack attack)
				attack.Attacker = this;
			// Runs whether the attack frees itself or Rollover queues it free, re-enabling attacks
			// and walking.
			_currentAttack.TreeExiting += ()=>{
				_animationTree.Set("parameters/Attack/blend_amount", 0f);
				_currentAttack = null;
			};
			_currentAttack.Rotation = _facing.Rotation;
			_animationTree.Set("parameters/Attack/blend_amount", 1f);
			AddChild(_currentAttack);
		}
		//Movement
		{
			//rolling!!
			if(Input.IsActionJustPressed("dodge")){
				// A roll uses the current input direction when there is one, else the last facing.
				// The facing turns even if Rollover then returns on cooldown.
				var facing = Input.GetVector("left", "right", "up", "down");
				if(facing != Vector2.Zero){
					_facing.Rotation = facing.Angle();
				}
				Rollover();
			}
		}
		if(Input.IsActionJustPressed("bark")){
			_animationTree.Set("parameters/Bark/request", (int)AnimationNodeOneShot.OneShotRequest.Fire);
			var bark = _barkWord.Instantiate<SoundWord>();
			bark.Direction = Vector2.FromAngle(_facing.GlobalRotation);
			GetTree().Root.AddChild(bark);
			bark.GlobalPosition = GlobalPosition;
		}
		if(Input.IsActionJustPressed("next_weapon")){
			SwitchWeapon(next:true);
		} else if(Input.IsActionJustPressed("prev_weapon")){
			SwitchWeapon(next:false);
		}
	}
	public override void _PhysicsProcess(double delta)
	{
		var walking = 0f;
		if(_currentAttack != null){
			Velocity = Vector2.Zero;
		} else if(_dodging){
			var dir = Vector2.FromAngle(_facing.Rotation);
			Velocity = dir * RollSpeed;
		} else {
			var movement = Input.GetVector("left", "right", "up", "down");
			Velocity = movement * Speed;

			if(movement != Vector2.Zero){
				_facing.Rotation = movement.Angle();
				walking = 1;
			}
			// Only horizontal input flips the sprite; purely vertical movement keeps the last
			// flip.
			int xSign = Mathf.Sign(movement.X);
			if(xSign != 0){
				_sprite.Scale = new Vector2(xSign, 1);
			}
		}

		_animationTree.Set("parameters/Walk/blend_amount", walking);

		MoveAndSlide();

		
	}
	[Signal]
	public delegate void CurrentHealthChangedEventHandler(int newValue);
	[Signal]
	public delegate void WeaponChangedEventHandler(int i);
	[Signal]
	public delegate void WeaponPickedUpEventHandler(WeaponData newWeapon);
	void SwitchWeapon(bool next){
		if(Weapons.Count < 2)
			return;
		var index = Weapons.IndexOf(CurrentWeapon);
		if(next){
			// Both directions wrap: with 3 weapons, next from index 2 gives 0 and previous from 0
			// gives 2.
			index = (index + 1) % Weapons.Count;
		} else {
			index--;
			if(index < 0)
				index = Weapons.Count - 1;
		}
		CurrentWeapon = Weapons[index];
	}
	public void Ouch(IAttack attack){
		if(_currentIFrames > 0)
			return; 
		// For example, a Damage of 1 at full health leaves 4, and further hits are ignored for the
		// next 2 seconds.
		CurrentHealth -= attack.Damage;
		_currentIFrames = IFrames;
		_colourAnimationPlayer.Play("Owie");
	}
	public void Rollover(){
		if(_currentRollCooldown > 0)
			return;
		// Rolling cancels an attack in progress; its TreeExiting handler then resets the attack
		// state.
		if(_currentAttack != null){
			_currentAttack.QueueFree();
		}
		_animationTree.Set("parameters/Dodge/request", (int)AnimationNodeOneShot.OneShotRequest.Fire);

		_currentRollCooldown = RollCooldown;
		_staminaOutline.Visible = true;
		_staminaBar.Scale = Vector2.One;
	}
	Node2D _currentAttack = null;
	WeaponData _currentWeapon = null;
	public void Pickup(Pickup pickup){
		if(pickup is WeaponPickup weaponPickup){
			GetNewWeapon(new WeaponData{Title = weaponPickup.Title, Texture = weaponPickup.Sprite.Texture, Weapon = weaponPickup.Weapon});
		} else if(pickup is InstantItemPickup instantPickup)
		{
			instantPickup.Effect(this);
		}
	}

	public void BossZoom(){
		if(_bossZoom)
			return;
		// These give camera limits of 3700 to 8500 horizontally and -1800 to 800 vertically;
		// _bossZoom makes this run once.
		var x = 6100;
		var y = -500;
		var width = 2400;
		var height = 1300;

		_cameraAnimationPlayer.Play("BossZoom");
		_camera.LimitLeft = x - width;
		_camera.LimitRight = x + width;
		_camera.LimitTop = y - height;
		_camera.LimitBottom = y + height;
		_bossZoom = true;

	}
	public void GetNewWeapon(WeaponData weapon){
		Weapons.Add(weapon);
		EmitSignal(SignalName.WeaponPickedUp, weapon);
		// The first weapon is equipped through a deferred set, so the setter and WeaponChanged run
		// after WeaponPickedUp has been emitted.
		if(Weapons.Count == 1){
			//equip it
			SetDeferred(PropertyName.CurrentWeapon, weapon);
		}
	}
	
}

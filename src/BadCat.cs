/*
 * Drives an enemy cat that stays asleep until the player comes within 700 units or Wake is called,
 * then cycles through a timed attack pattern. _Process handles state changes on a countdown timer,
 * and _PhysicsProcess turns the current state and _moveDirection into a velocity. While moving,
 * the cat circles toward the player. Within range it wiggles for one second, pounces for 0.8
 * seconds with a spawned attack child, then waits three seconds. Ouch stuns and knocks it away
 * from the player, and frees it at zero health.
 */
using Godot;

#nullable enable

public partial class BadCat : CharacterBody2D, ICanBeHurt
{
    public const float Speed = 200.0f;

    private enum State
    {
        Moving,
        ButtWiggling,
        Pouncing,
        Stunned
    }
    [Export] private Sprite2D? _sprite;
    [Export] private PackedScene _badCatPounceScene;
    [Export] private AnimationPlayer _animationPlayer;
    [Export] private AnimationPlayer _colourAnimationPlayer;
    public int Health = 2;
    private Node2D _badCatPounce;
    public bool Awake = false;
    private const float _attackTriggerRange = 500f;
    private Vector2 _moveDirection;
    private State _state = State.Moving;
    /// <summary>
    /// Decreased by delta at the end of every _Process call; each transition fires once it reaches
    /// zero or below. It starts at zero, so the first in-range Moving check can start an attack at
    /// once.
    /// </summary>
    private double _stateTimer;
    [Export]public CharacterBody2D playerCharacter;
    public override void _Ready()
    {
        base._Ready();
    }
    public override void _Process(double delta)
    {
        base._Process(delta);
        float distanceFromPlayer = (playerCharacter.GlobalPosition - GlobalPosition).Length();
        if (!Awake && distanceFromPlayer < 700)
        {
            Awake = true;
        }
        if (!Awake)
        {
            return;
        }
        if (_state == State.Stunned && _stateTimer <= 0)
        {
            _animationPlayer.Play("RESET");
            _state = State.Moving;
            _stateTimer = 1;
        }

        if (_state == State.Moving && _stateTimer <= 0 && distanceFromPlayer < _attackTriggerRange)
        {
            _state = State.ButtWiggling;
            _stateTimer = 1;
        }
        if(_state == State.ButtWiggling && _stateTimer <= 0)
        {
            _animationPlayer.Play("Attack");

            _state = State.Pouncing;
            _stateTimer = .8f;
            // Captured only here, so the pounce travels in a straight line toward where the player
            // stood at launch, not where they move afterwards.
            _moveDirection = playerCharacter.GlobalPosition - this.GlobalPosition;
            _badCatPounce = _badCatPounceScene.Instantiate<Node2D>();
            if(_badCatPounce is IAttack attack)
            {
                attack.Attacker = this;
            }
            // Added as a child so the attack node follows the cat during the dash.
            AddChild(_badCatPounce);
        }

        if (_state == State.Pouncing && _stateTimer <= 0)
        {
            _animationPlayer.Play("RESET");

            _state = State.Moving;
            _stateTimer = 3;
            _badCatPounce.QueueFree();
        }
        _stateTimer -= delta;
    }
    public override void _PhysicsProcess(double delta)
    {
        if (!Awake)
        {
            return;
        }
        // The sign of X picks facing, and zero keeps the previous flip.
        var direction = Mathf.Sign(_moveDirection.X);
        if (direction != 0)
        {
            _sprite!.Scale = new Vector2(direction, 1);
        }

        //State Moving
        if (_state == State.Moving)
        {
            _moveDirection = playerCharacter.GlobalPosition - GlobalPosition;
            // This keeps a band from the player. Farther than 300 it approaches, between 280 and
            // 300 it stops, and inside 280 it backs off. At 250 units it moves away at 200 per
            // second.
            if(_moveDirection.Length() > 300)
            {
                Velocity = Speed * _moveDirection.Normalized();
            }
            else if(_moveDirection.Length() > 280)
            {
                Velocity = Vector2.Zero;
            }
            else
            {
                Velocity = Speed * -_moveDirection.Normalized();
            }
        }

        //State ButtWiggling
        if (_state == State.ButtWiggling)
        {
            Velocity = new Vector2(0, 0);
            _sprite!.Scale = new Vector2(direction * .8f, .8f);
        }

        //State Pouncing
        if (_state == State.Pouncing)
        {
            // The dash runs at 1200 units per second.
            Velocity = Speed * _moveDirection.Normalized() * 6;
            _sprite!.Scale = new Vector2(direction * 1, 1);
        }

        //State Stunned
        if (_state == State.Stunned)
        {
            // Ouch points _moveDirection from the player to the cat, so the stun pushes it away at
            // 800 units per second.
            Velocity = Speed * _moveDirection.Normalized()*4;
        }

        MoveAndSlide();
    }
    public void Ouch(IAttack attack)
    {
        Health -= attack.Damage;
        if (_state == State.Pouncing)
        {
            // Only a pouncing cat has a live attack node to remove, so the hitbox does not outlast
            // the interruption.
            _badCatPounce.QueueFree();
        }
        _state = State.Stunned;
        _stateTimer = 1;
        _moveDirection = -(playerCharacter.GlobalPosition - GlobalPosition);
        if(Health <= 0)
        {
            QueueFree();
        }
        _colourAnimationPlayer.Play("Owie");
    }
    public void Wake()
    {
        Awake = true;
    }
}

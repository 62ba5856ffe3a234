/*
 * Loops a tail between a lifted pose for three seconds and idle for eight, swiping whenever the
 * player is within 400 units and the five-second cooldown has run out; on ready it sets the
 * TailSwipe's Attacker so the swipe spares its owner.
 */
using Godot;

public partial class TofuTail : Node2D
{
    [Export] private Node _attacker;
    [Export] private AnimationPlayer _animationPlayer;
    [Export] private PlayerCharacter _playerCharacter;
    [Export] private TailSwipe _tailSwipe;

    private TailState _tailState;
    private double _swipeCooldown = 5f;
    private double _stateTimer;

    private enum TailState
    {
        Idle,
        Lifted,
        Swiping
    }

    public override void _Ready()
    {
        _tailState = TailState.Idle;
        _tailSwipe.Attacker = _attacker as ICanBeHurt;
        _animationPlayer.Play(TailState.Idle.ToString());
    }

    public override void _Process(double delta)
    {
        // Checked first, so a swipe can interrupt either pose; when its 1.5 seconds end, the last
        // branch returns the tail to idle.
        if (_playerCharacter.GlobalPosition.DistanceTo(GlobalPosition) < 400 && _swipeCooldown <= 0)
        {
            _tailState = TailState.Swiping;
            _animationPlayer.Play("Swipe");

            _stateTimer = 1.5f;
            _swipeCooldown = 5f;
        }
        else if (_tailState == TailState.Idle && _stateTimer <= 0)
        {
            _tailState = TailState.Lifted;
            _animationPlayer.Play("Lift");

            _stateTimer = 3f;
        }
        else if (_stateTimer <= 0)
        {
            _tailState = TailState.Idle;
            _animationPlayer.Play(TailState.Idle.ToString());

            _stateTimer = 8f;
        }

        _stateTimer -= delta;
        _swipeCooldown -= delta;
    }
}

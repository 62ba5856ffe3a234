/*
 * Enemy that stays idle until the player comes within wake range or Wake is called, and never goes
 * back to sleep. Once awake, _Process aims every gun at the player and lets it fire only inside
 * shoot range, while _PhysicsProcess walks toward the player until it is within approach distance.
 * Any hit frees it.
 */
using Godot;

public partial class BadCatWithGuns : CharacterBody2D, ICanBeHurt
{
    public const float Speed = 200.0f;
    [Export] public CharacterBody2D _playerCharacter;
    [Export] private BasicGun[] _guns;
    [Export] private float _awakeRange = 500f;
    [Export] private float _shootRange = 500f;
    [Export] private float _approachDistance = 300f;
    [Export] private Sprite2D _sprite;
    private bool _awake;
    private Vector2 _direction;

    public override void _Process(double delta)
    {
        base._Process(delta);
        float distance = (_playerCharacter.GlobalPosition - GlobalPosition).Length();
        if (!_awake && distance < _awakeRange)
        {
            _awake = true;
        }
        if (!_awake) return;
        foreach (var gun in _guns)
        {
            // Rotation is set even when out of range, so guns already face the player when firing
            // turns on.
            gun.Enabled = distance < _shootRange;
            gun.GlobalRotation = gun.GlobalPosition.AngleToPoint(_playerCharacter.GlobalPosition);
        }
    }

    public override void _PhysicsProcess(double delta)
    {
        if (!_awake) return;
        // Facing uses the direction stored on the previous physics frame, and a zero X keeps the
        // current flip.
        int sign = Mathf.Sign(_direction.X);
        if (sign != 0)
        {
            _sprite.Scale = new Vector2(sign, 1f);
        }
        float distance = (_playerCharacter.GlobalPosition - GlobalPosition).Length();
        _direction = (_playerCharacter.GlobalPosition - GlobalPosition);
        if (distance > _approachDistance)
        {
            Velocity = Speed * _direction.Normalized();
        }
        else
        {
            Velocity = Vector2.Zero;
        }

        MoveAndSlide();
    }

    public void Ouch(IAttack attack)
    {
        QueueFree();
    }

    public void Wake()
    {
        _awake = true;
    }
}

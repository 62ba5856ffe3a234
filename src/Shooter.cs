using Godot;

public partial class Shooter : Sprite2D
{
    [Export] PackedScene _projectile;
    [Export] Vector3[] _pattern;
    [Export] float _clockLength;
    double _currentClock = 0;

    // x my rotation (deg)
    // y my speed
    // z my time

    void Shoot(float rotation, float speed)
    {
        // Pattern angles are degrees added to this sprite's own rotation; 0 fires straight up, 90
        // fires right.
        var dir = Vector2.Up.Rotated((rotation * Mathf.Pi/180) + Rotation); 
        var bullet = _projectile.Instantiate<RigidBody2D>();

        GetParent().AddChild(bullet);

        bullet.GlobalPosition = GlobalPosition;
        bullet.LinearVelocity = dir * speed;
    }

    public override void _Process(double delta)
    {
        base._Process(delta);

        void CheckPattern(double prevTime, double currentTime)
        {
            foreach (var p in _pattern)
            {
                // Both bounds are inclusive, so an entry is checked against the whole window swept
                // this frame.
                if (prevTime <= p.Z && currentTime >= p.Z)
                {
                    Shoot(p.X, p.Y);
                }
            }
        }

        var prevClock = _currentClock;
        _currentClock = prevClock + delta;

        // On wrap, the entries up to the clock length fire first, then both ends shift back together,
        // e.g. length 2, 1.9 + 0.2 checks 1.9 to 2, then the window -0.1 to 0.1.
        if (_currentClock > _clockLength)
        {
            CheckPattern(prevClock, _clockLength);
            prevClock -= _clockLength;
            _currentClock -= _clockLength;
        }
        CheckPattern(prevClock, _currentClock);
    }
}

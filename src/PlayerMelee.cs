/*
 * A brief melee hit area that spawns a SoundWord scene aimed along its rotation when ready, then
 * frees itself once its lifetime has passed.
 */
using Godot;

public partial class PlayerMelee : AreaAttack
{
    [Export] double _lifetime = 0.3;
    [Export] PackedScene _soundWord;

    double _elapsedTime = 0;

    public override void _Ready()
    {
        base._Ready();

        var soundWord = _soundWord.Instantiate<SoundWord>();
        soundWord.Direction = Vector2.FromAngle(GlobalRotation);
        // The effect is parented to the scene root, not this node, so it stays after the attack
        // frees itself.
        GetTree().Root.AddChild(soundWord);
        soundWord.GlobalPosition = GlobalPosition;
    }

    public override void _Process(double delta)
    {
        base._Process(delta);

        _elapsedTime += delta;

        // A strict comparison, so with a lifetime of 0.3 the attack frees on the first frame after
        // 0.3 seconds.
        if (_elapsedTime > _lifetime)
        {
            QueueFree();
        }
    }
}

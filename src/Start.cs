/*
 * Waits for the start action, then shows the given node and starts the game through Main after a
 * short delay.
 */
using Godot;

public partial class Start : Node2D
{
    [Export] Node2D _juno;
    [Export] AudioStreamPlayer _player;
    public override void _Process(double delta)
    {
        base._Process(delta);

        if (Input.IsActionJustPressed("start"))
        {
            _juno.Visible = true;
            // The audio player may be left unset, in which case no sound plays.
            _player?.Play();
            GetTree().CreateTimer(0.1f).Timeout += () => Main.Instance.StartGame();
        }
    }
}

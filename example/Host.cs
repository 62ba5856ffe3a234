// The engine's part for the stand-in build, as a player and the physics would drive it: a launched
// game, frames, input actions, and the contacts that the physics server would report.
using System;
using Godot;

public class Host
{
	public const double Frame = 1.0 / 60;
	public readonly SceneTree Tree = Scenes.Launch();

	/// <summary>Set once a frame reports that the game called Quit.</summary>
	public bool Quit { get; private set; }

	public PlayerCharacter Player => Level<PlayerCharacter>("PlayerCharacter");

	public T Level<T>(string path) where T : Node => (T)Tree.CurrentScene.GetNode(path);

	public void Run(double seconds, double frame = Frame)
	{
		for (var time = 0.0; time < seconds - frame / 2; time += frame)
			Quit |= Tree.RunFrame(frame);
	}

	/// <summary>Runs frames until done, for 30 seconds at the most.</summary>
	public void RunUntil(Func<bool> done)
	{
		for (var time = 0.0; !done() && time < 30; time += Frame)
			Run(Frame);
	}

	public void Hold(string action, double seconds)
	{
		Input.ActionPress(action);
		Run(seconds);
		Input.ActionRelease(action);
	}

	public void Tap(string action) => Hold(action, Frame);

	public static void Touch(CollisionObject2D area, Node body) =>
		area.EmitSignal(CollisionObject2D.SignalName.BodyEntered, body);
}

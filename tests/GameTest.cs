using System.Linq;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test is a fresh start of the game: Main.Instance and Input are global, as in the
/// engine's one process.</summary>
public abstract class GameTest
{
	protected readonly Host Game;

	protected GameTest(bool started = true)
	{
		typeof(Main).GetProperty(nameof(Main.Instance)).SetValue(null, null);
		Game = new Host();
		if (started)
		{
			Game.Tap("start");
			Game.Run(0.2);
		}
	}

	/// <summary>A thrown hairball, with no attacker, that touches the body.</summary>
	protected RigidBodyAttack Hit(Node body)
	{
		var hairball = Scenes.Hairball.Instantiate<RigidBodyAttack>();
		Game.Tree.CurrentScene.AddChild(hairball);
		Host.Touch(hairball, body);
		return hairball;
	}

	protected static T Child<T>(Node parent) => parent.GetChildren().OfType<T>().FirstOrDefault();
}

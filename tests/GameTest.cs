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

	/// <summary>A hairball thrown into the level, its attacker set before it enters as a thrower
	/// sets it.</summary>
	protected RigidBodyAttack Throw(ICanBeHurt attacker = null)
	{
		var hairball = Scenes.Hairball.Instantiate<RigidBodyAttack>();
		hairball.Attacker = attacker;
		Game.Tree.CurrentScene.AddChild(hairball);
		return hairball;
	}

	/// <summary>A thrown hairball, with no attacker, that touches the body.</summary>
	protected void Hit(Node body) => Host.Touch(Throw(), body);

	protected static T Child<T>(Node parent) => parent.GetChildren().OfType<T>().FirstOrDefault();
}

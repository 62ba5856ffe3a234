// The example: starts the game on the engine stand-in and plays one fixed short session through
// input actions, frames and the contacts that the physics would report, printing after each step
// what the game's own nodes show.
using System;
using System.Linq;
using CYLERIX;
using Godot;

Console.WriteLine($"entry point: {Scenes.CallEntryPoint()}");
var game = new Host();
// Looked up afresh on each call, so a cat or pounce freed at the end of a frame gives null, not a
// stale node.
BadCat Cat() => game.Tree.CurrentScene.GetNode("BadCat") as BadCat;
BadCatPounce Pounce() => Cat()?.GetChildren().OfType<BadCatPounce>().FirstOrDefault();
void Show(string step)
{
	var player = game.Player;
	var bar = (ColorRect)Main.Instance.HUD.GetNode("PlayerHealthBar/HealthBar");
	Console.WriteLine($"{step}: scene {game.Tree.CurrentScene.Name}, player at ({player.GlobalPosition.X:0}, {player.GlobalPosition.Y:0}) "
		+ $"health {player.CurrentHealth}, HUD bar {bar.Scale.X:0.##}, weapon {player.CurrentWeapon?.Title ?? "none"}, "
		+ $"cat health {Cat()?.Health.ToString() ?? "gone"}, paused {game.Tree.Paused}");
}

var juno = game.Level<Sprite2D>("Juno");
Console.WriteLine($"launch: scene {game.Tree.CurrentScene.Name}, Juno visible {juno.Visible}");
game.Tap("start");
Console.WriteLine($"start: Juno visible {juno.Visible}, sound playing {game.Level<AudioStreamPlayer>("Woof").Playing}");
game.Run(0.2);
Show("level");

game.Hold("right", 0.5);
Show("walk right");

// The contact is emitted at once. The one frame after it lets deferred calls and queued frees
// settle before Show reads the nodes.
Host.Touch(game.Level<WeaponPickup>("WeaponPickup"), game.Player);
game.Run(Host.Frame);
Show("take the weapon");

// Right stays pressed through RunUntil, which gives up after 30 seconds if the player never comes
// within 250 units of the cat.
Input.ActionPress("right");
game.RunUntil(() => game.Player.GlobalPosition.DistanceTo(Cat().GlobalPosition) < 250);
Input.ActionRelease("right");
game.Tap("attack");
Host.Touch(game.Player.GetChildren().OfType<PlayerMelee>().Single(), Cat());
game.Run(Host.Frame);
Show("attack the cat");

Host.Touch(game.Level<Checkpoint>("Checkpoint"), game.Player);
game.Run(Host.Frame);
Show("reach the checkpoint");

// Each pass waits for a pounce to appear and reports its contact with the player. It then waits
// for the pounce to go, and the loop ends once the tree is paused.
while (!game.Tree.Paused)
{
	game.RunUntil(() => Pounce() != null);
	Host.Touch(Pounce(), game.Player);
	Show("pounced on");
	game.RunUntil(() => Pounce() == null || game.Tree.Paused);
}
game.Run(1);
Show("a second later");

game.Tap("restart");
game.Run(Host.Frame);
Show("restart");

// Tap runs a frame, so Quit already shows whether that frame called Quit.
game.Tap("quit");
Console.WriteLine($"quit: {game.Quit}");

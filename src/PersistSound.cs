/*
 * Reparents itself under the scene root so it outlives its parent, and frees itself when playback
 * ends.
 */
using Godot;

public partial class PersistSound : AudioStreamPlayer
{
	public override void _Ready()
	{
		base._Ready();

		CallDeferred(nameof(RemoveFromParent));

		Finished += () => QueueFree();
	}

	private void RemoveFromParent()
	{
		// The tree is read before removal, since a detached node has no SceneTree.
		SceneTree tree = GetTree();
		GetParent().RemoveChild(this);
		tree.Root.AddChild(this);
	}
}

/*
 * Holds the data for a save: player position, weapon pickups, and node paths of collected items.
 */
using Godot;

public class SaveState
{
    public Vector2 PlayerPosition { get; set; }
    public WeaponData[] WeaponPickups { get; set; }
    public NodePath[] ItemsPickedUp { get; set; }
}

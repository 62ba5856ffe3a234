/*
 * Extends Pickup with editor-set data: a title, a sprite node and a weapon scene.
 */
namespace CYLERIX;
using Godot;

public partial class WeaponPickup : Pickup 
{
    /// <summary>
    /// Private setters mean these values come from the Godot inspector or scene file, not from
    /// other code.
    /// </summary>
    [Export] public string Title { get; private set; }
    [Export] public Sprite2D Sprite { get; private set; }
    [Export] public PackedScene Weapon { get; private set; }
}

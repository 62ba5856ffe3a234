/*
 * Groups a weapon's title, texture and scene in one reference-counted object.
 */
using Godot;

public partial class WeaponData : RefCounted
{
	public string Title { get; set; }
	public Texture2D Texture { get; set; }
	public PackedScene Weapon { get; set; }
}

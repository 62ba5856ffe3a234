/*
 * Keeps one persistent game controller that restarts the level, pauses when the player's health
 * reaches zero, and records pickups for a checkpoint. SaveState snapshots position, item paths and
 * weapons. When the reloaded scene calls RegisterPlayer, that snapshot is replayed: items are
 * freed, weapons are re-granted and the player is moved. StartGame must run first so HUD exists.
 */
using System;
using System.Collections.Generic;
using Godot;

public partial class Main : Node
{
    /// <summary>
    /// Paths are relative to the current scene root, so they still resolve after the scene reloads.
    /// </summary>
    private List<NodePath> _itemsPickedUp = new List<NodePath>();
    private PlayerCharacter _player;
    private SaveState _saveState;
    public static Main Instance { get; private set; }
    public HUD HUD { get; private set; }

    public override void _Ready()
    {
        base._Ready();
        // Always mode keeps restart and quit input working while the tree is paused on death.
        ProcessMode = Node.ProcessModeEnum.Always;
        if (Instance != null)
        {
            throw new Exception("Made a second main for some reason???");
        }

        Instance = this;
    }

    public void RegisterPlayer(PlayerCharacter player)
    {
        if (_player != null)
        {
            // Detaches the previous, possibly freed, player so only the current one drives
            // pausing.
            _player.CurrentHealthChanged -= PlayerHealthChanged;
        }

        _player = player;

        _player.CurrentHealthChanged += PlayerHealthChanged;
        if (_saveState != null)
        {
            _player.GlobalPosition = _saveState.PlayerPosition;
            foreach (var value in _saveState.ItemsPickedUp)
            {
                // Restored paths are re-added so the next SaveState still includes them.
                _itemsPickedUp.Add(value);
                GetTree().CurrentScene.GetNode(value).QueueFree();
            }

            foreach (var value in _saveState.WeaponPickups)
            {
                _player.GetNewWeapon(value);
            }
        }

        HUD.RegisterPlayer(player);
    }

    private void PlayerHealthChanged(int newValue)
    {
        if (newValue <= 0)
        {
            GetTree().Paused = true;
        }
    }

    public override void _Process(double delta)
    {
        base._Process(delta);

        if (Input.IsActionJustPressed("restart"))
        {
            StartGame();
        }

        if (Input.IsActionJustPressed("quit"))
        {
            GetTree().Quit();
        }
    }

    public void StartGame()
    {
        if (HUD == null)
        {
            HUD = ResourceLoader.Load<PackedScene>("res://Prefabs/HUD/HUD.tscn").Instantiate<HUD>();
            AddChild(HUD);
        }

        // Only this run's pickups are cleared; _saveState is kept, so the new scene restores the
        // last checkpoint.
        _itemsPickedUp = new List<NodePath>();
        GetTree().ChangeSceneToFile("res://Scenes/Main.tscn");
        GetTree().Paused = false;
    }

    public void ItemPickedUp(Pickup pickup)
    {
        _itemsPickedUp.Add(GetTree().CurrentScene.GetPathTo(pickup));
    }

    public void SaveState()
    {
        // Arrays are built here so later pickups do not alter this snapshot.
        _saveState = new SaveState
        {
            PlayerPosition = _player.GlobalPosition,
            ItemsPickedUp = _itemsPickedUp.ToArray(),
            WeaponPickups = _player.Weapons.ToArray()
        };
    }
}

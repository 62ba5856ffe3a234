/*
 * After Vomit is called, fires a volley of hairball bodies each second for ten seconds,
 * alternating between two fan patterns, each hairball spawning 180 units below this node and
 * tagged with _attacker as its Attacker when that node can be hurt.
 */
using Godot;

public partial class TofuHead : Node2D
{
	// Vomit variables
	private bool _isVomiting;
	private double _vomitTimer;
	[Export] private Node _attacker;
	[Export] public PackedScene _hairball;
	[Export] private AudioStreamPlayer2D _hairballSound;

	private bool _isVomitPatternA = true;
	private double _volleyCooldown;
	private int _hairballCount = 5;
	private float _hairballSpeed = 1000;

	public void Vomit()
	{
		_isVomiting = true;
		_vomitTimer = 10f;
	}

	public override void _Ready()
	{

	}

	public override void _Process(double delta)
	{
		if (_isVomiting)
		{
			if (_volleyCooldown <= 0)
			{
				_hairballSound.Play();

				Vector2 initialVector;
				float theta;
				if (_isVomitPatternA)
				{
					// With five hairballs this is pi/4; pattern A then fires five at 45-degree
					// steps from left, through straight down, to right.
					theta = Mathf.Pi / (_hairballCount - 1);
					initialVector = new Vector2(-1, 0);
				}
				else
				{
					theta = Mathf.Pi / (_hairballCount - 1);
					// Pattern B starts half a step past left and fires four, landing between
					// pattern A's directions.
					initialVector = new Vector2(-1, 0).Rotated(-(theta / 2));
				}

				for (int i = 0; i < (_isVomitPatternA ? _hairballCount : _hairballCount - 1); ++i)
				{
					var hairball = _hairball.Instantiate<RigidBody2D>();

					if (hairball is IAttack attack)
					{
						if (_attacker is ICanBeHurt hurtty)
						{
							attack.Attacker = hurtty;
						}
					}

					AddChild(hairball);
					hairball.GlobalPosition = GlobalPosition + new Vector2(0, 180);
					var direction = initialVector.Rotated(-theta * i);
					hairball.LinearVelocity = direction * _hairballSpeed;
				}

				_isVomitPatternA = !_isVomitPatternA;

				_volleyCooldown = 1f;
			}
			else
			{
				_volleyCooldown -= delta;
			}
		}

		if (_vomitTimer <= 0)
		{
			_isVomiting = false;
		}
		else
		{
			_vomitTimer -= delta;
		}
	}
}

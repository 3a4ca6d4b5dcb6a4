/*
 * Keeps the match counters other scripts write and turns their increases into signals: Update
 * compares Goals and Defenses with last-seen copies, a new goal resets the combo and raises
 * GoalAnimation for GameControl to clear, and a new defense extends the combo. Awake disables the
 * player's touch input, leaving IsMouseActive to report the mouse component.
 */
using System.Collections.Generic;
using UnityEngine;
using Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Player;

public class GameManager : MonoBehaviour 
{
	public enum TypeOfGoals
	{
		Ball,
		Chicken,
		Suitcase
	}

	public GameObject player;
	private PlayerTouch _touch;
	private PlayerMouse _mouse;

	public int Defenses { get; set; }
	public int Goals { get; set; }
	public int BallMiss { get; set; }
	public int LaunchedBall { get; set; }

	public TypeOfGoals TypeOfGoal { get; set; }
	public bool HasCombo = false;
	public int _auxDefense = 0, _defenses = 1;
	public bool GoalAnimation = false;
	public int _comboCount = 0;
	public int _auxGoal = 0;

	public List<int> Combos;

	public bool IsMouseActive
	{
		get{ return _mouse.enabled;}
	}

	public bool IsTouchActive
	{
		get{ return _touch.enabled;}
	}

	void Awake()
	{
		Debug.Log("Awake");
		_touch = player.GetComponent<PlayerTouch>();
		_mouse = player.GetComponent<PlayerMouse>();
		DisableTouch();
	}

	void Start()
	{
	}

	void DisableMouse()
	{
		_mouse.enabled = false;
	}
	void DisableTouch()
	{
		_touch.enabled = false;
		Debug.Log(_touch.enabled);
	}
	// Update is called once per frame
	void Update () 
	{
		#region Combo Control
		
		if(Goals > _auxGoal)
		{
			_comboCount = 0;
			_defenses = 1;
			_auxGoal = Goals;
			GoalAnimation = true;
		}

		// Counts at most one step per frame, so a jump from 4 to 6 defenses adds only one to the
		// combo.
		if(Defenses > _auxDefense)
		{			
			_auxDefense = Defenses;
			_defenses += 1;
			_comboCount++;
		}

		#endregion Combo Control
	}
}

/*
 * Base for thrown objects: Start matches this object's AudioSource mute state to the Sound
 * preference and finds the GameManager by tag, and Update calls the overridable Movement each
 * frame; the movement and collision hooks do nothing at this level.
 */
using System;
using UnityEngine;

namespace Velvetra.Game.SuperPenaty.Unity.Assets.Scripts
{
    public class PenaltyBall : MonoBehaviour {
	[Range(0f,100f)]
	public float Speed;
	[Range(0.1f,20000f)]
	public float TimeToDeath = 3.0f;

	protected GameManager _gameManager;
		protected bool _justOneDefense, _justAddOneForce;

		protected virtual void Start () {
			if(audio!= null && PlayerPrefs.HasKey("Sound"))
			{
				if(PlayerPrefs.GetString("Sound").Equals("ON"))
				{
					audio.mute = false;
				}
				else
				{
					audio.mute = true;
				}
			}
			_gameManager = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
	}
	
	protected virtual void Update () {		
		Movement ();
	}
	
	protected virtual void Movement()
	{
		
	}

		protected virtual void OnTriggerEnter(Collider other)
		{

		}
		protected virtual void OnCollisionEnter(Collision other)
		{
			
		}

	}
}

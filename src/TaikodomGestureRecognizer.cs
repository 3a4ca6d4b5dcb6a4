/*
 * Gesture recognizer states plus combinable swipe direction flags.
 */
using System;
using UnityEngine;


public enum TKGestureRecognizerState
{
	Possible,
	Began,
	Failed,
	RecognizedAndStillRecognizing,
	Recognized
}

[Flags]
public enum TKSwipeDirection
{
	Left = 1,
	Right = 2,
	Up = 4,
	/// <summary>
	/// Down is 16 rather than 8, so Vertical is 4|16 = 20 and All is 1|2|4|16 = 23.
	/// </summary>
	Down = 16,
	Horizontal = 3,
	Vertical = 20,
	All = 23
}

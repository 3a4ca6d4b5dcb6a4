/*
 * On start, stores the attached SpriteRenderer's world-space bounds size in Size, logs a position
 * built from half-screen values, and then moves the object to x 0, y 1 while keeping its z.
 */
using Velvetra.Game.Engine.Unity.Plugin.BaseFreamework;
using UnityEngine;

[ExecuteInEditMode]
public class MessageBoxSprite : MonoBehaviour
{
	public Vector3 Size;
	private float screenHeight;
	private float screenWidth;
	void Start()
	{
		screenHeight = Screen.height / 100.0f / 2;
		screenWidth = Screen.width / 100.0f / 2;
		var spriteRenderer = this.GetComponent<SpriteRenderer>();
		Size = spriteRenderer.bounds.size;

		Debug.Log ("Position "+ new Vector3 ((screenWidth / 2), (screenHeight /2), transform.position.z));
		transform.position = new Vector3 (0f, 1, transform.position.z);
	}
}

using UnityEngine;

public class ShadowMovement : MonoBehaviour
{
	public Transform playerTransform;

	// Update is called once per frame
	void Update ()
	{
		// Follows the player on x only. The height is fixed, so the shadow does not rise during
		// jumps.
		transform.position = new Vector3(playerTransform.position.x, -3.655028f, 0);
	}
}

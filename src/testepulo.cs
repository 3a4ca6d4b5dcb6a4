using UnityEngine;

public class testepulo : MonoBehaviour {
	private Animator anim;
	private Vector3 _mouseWorldPosition;
	public float speed;
	private bool _grounded;
	public Transform groundCheck;
	private float distance = 10;
	
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		CastRayToWorld();

		// Ground counts only within 0.5 units straight below groundCheck, and is rechecked every
		// frame.
		_grounded = Physics.Raycast(groundCheck.position, -Vector3.up, 0.5f);
		anim.SetBool("Grounded",  _grounded);

		// Button 0 pushes up-left and button 1 up-right, only while grounded, and both can fire
		// in the same frame.
		if (_grounded && Input.GetMouseButtonDown (0)) {
						anim.SetTrigger ("JumpLeft");
			rigidbody.AddForce(new Vector3(-200f,400,0));
				}
		if (_grounded && Input.GetMouseButtonDown (1)) {
						anim.SetTrigger ("JumpRight");
			rigidbody.AddForce(new Vector3(200f,400,0));
				}

	}
	
	void CastRayToWorld(){
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);//cast ray from the camera to the mouse position
		// Takes the point distance units, 10 by default, along the camera ray.
		_mouseWorldPosition = ray.origin + ray.direction * distance;
	}
}

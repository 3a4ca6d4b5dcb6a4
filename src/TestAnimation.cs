using UnityEngine;

public class TestAnimation : MonoBehaviour {

	Animator anim;

	//get the posicao of my goal;
	public Transform obj;

	void Start () {
		anim = GetComponent<Animator>();

	}
	
	// Update is called once per frame
	void Update () {

		//If space button is clicked, my object is jump with a force in the up system coordinate
		if(Input.GetKeyDown(KeyCode.Space)) {
			// Force is added on every Space press, whether grounded or not.
			rigidbody.AddForce(Vector3.up * 700);
			// Trigger and bool names must match the Animator parameters. Ground comes from a
			// 0.5-unit downward ray from obj on the Default layer only.
			anim.SetTrigger("Jump");
		}

		//use a markcast, for test the collision.
		bool hasGround = Physics.Raycast(obj.transform.position, Vector3.down
		                                 ,0.5f, 1 << LayerMask.NameToLayer("Default"));
		//change my animator to control the situation of my goal 
		anim.SetBool("Ground",hasGround);

	}
}

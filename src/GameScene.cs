/*
 * Each left click spawns a Ball 5 units below the background and moves it in a straight line at 3
 * units per second to the world point under the mouse.
 */
using UnityEngine;

public class GameScene : MonoBehaviour {

    public GameObject Ball;
    public Camera camera;
    public GameObject backGround;


    GameObject _ball;

    Vector2 _backGroundPosition;
    Vector3 pos;

    private bool _canInstantiate = true;

    private float speed = 3f;

    private float journeyLength;
    private float startTime;

    private float smooth = 5f;

	// Use this for initialization
	void Start ()
	{
	    startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            _backGroundPosition = new Vector2(backGround.transform.position.x, backGround.transform.position.y - 5);
            _ball = (GameObject)Instantiate(Ball, _backGroundPosition, Quaternion.identity);
            pos = Input.mousePosition;
            // Projects the click at this object's depth from the main camera, so the target lies
            // in this object's plane.
            pos.z = transform.position.z - Camera.main.transform.position.z;
            pos = Camera.main.ScreenToWorldPoint(pos);
            journeyLength = Vector3.Distance(_backGroundPosition, pos);
            startTime = Time.time;
        }

        float distCovered = (Time.time - startTime) * speed;
        
        // Example: with a target 6 units away, after 1 s distCovered is 3 and the fraction is 0.5.
        // Lerp clamps at 1, so the ball stops on the target.
        float fracJourney = distCovered / journeyLength;

        // A new click replaces _ball, so earlier balls stay wherever they were left.
        if (_ball != null)
        {
            _ball.transform.position = Vector3.Lerp(_backGroundPosition, pos, fracJourney);
        }
	}
}

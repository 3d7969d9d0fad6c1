/*
 * Turns the sprite to face a camera each frame, using the object named "Main Camera" unless one is
 * assigned.
 */
using UnityEngine;

public class SpriteBillboardScript : MonoBehaviour {

	public Transform targetCamera;
	public bool onlyRotateOnY;
	Transform t;
	Vector3 lookTarget;

	// Use this for initialization
	void Start () {

		t = GetComponent<Transform>();

		if (targetCamera == null)
			targetCamera = GameObject.Find("Main Camera").GetComponent<Transform>();

	}
	
	// Update is called once per frame
	void Update () {
		// With onlyRotateOnY the look point takes the sprite's own height, so it turns about y and
		// never tilts.
		if(onlyRotateOnY)
			lookTarget = new Vector3(targetCamera.position.x, transform.position.y, targetCamera.position.z);
		else
			lookTarget = new Vector3(targetCamera.position.x, targetCamera.position.y, targetCamera.position.z);
		
		t.LookAt(lookTarget, t.up);
	}

}

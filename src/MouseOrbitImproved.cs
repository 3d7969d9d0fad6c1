/*
 * Moves the camera around a chosen target: in orbit mode the mouse turns it around the target and
 * the wheel zooms, otherwise it takes the target's own pose. Left clicks cycle through the start
 * target and the objects tagged "train" found at Start.
 */
using UnityEngine;


[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]



public class MouseOrbitImproved: MonoBehaviour {

	public Transform target;
	int targetIndex;
	public float distance = 5.0f;
	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	public float distanceMin = .5f;
	public float distanceMax = 15f;


	private bool orbitCamera = true;

	Rigidbody rigidbody;

	float x = 0.0f;
	float y = 0.0f;

	public Transform[] targets;

	// Use this for initialization
	void Start () {
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;

		rigidbody = GetComponent<Rigidbody>();

		// Make the rigid body not change rotation
		if (rigidbody != null)
		{
			rigidbody.freezeRotation = true;
		}

		GameObject[] trains;
		trains = GameObject.FindGameObjectsWithTag("train");

		// Slot 0 keeps the inspector target and trains follow in the order found, so 3 trains give
		// 4 slots.
		targets = new Transform[trains.Length+1];
		targets[0] = target;

		for (int i = 1; i < trains.Length+1; i++){
			targets[i] = trains[i-1].transform;
		}
	}
	
	void Update () {

		if(Input.GetKeyDown("space")){
			orbitCamera = !orbitCamera;
		}

		if(Input.GetMouseButtonDown(0)){

			Debug.Log("targetIndex" + targetIndex);
			Debug.Log("targets Length" + targets.Length);
			// Wraps after the last slot; with 4 slots, index 3 goes back to 0.
			if(targetIndex >= targets.Length - 1){
				targetIndex = 0;
			}
			else{
				targetIndex++;
			}

			target = targets[targetIndex];
		}

		


		
	}

	void LateUpdate () {

		if(orbitCamera){
			if (target)
		{
			// Yaw speed scales with distance, so horizontal turning is faster when zoomed out.
			x += Input.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
			y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;

			y = ClampAngle(y, yMinLimit, yMaxLimit);

			Quaternion rotation = Quaternion.Euler(y, x, 0);

			distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5, distanceMin, distanceMax);

			Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
			// Places the camera distance units back along its view; e.g. at zero angles and
			// distance 5 it sits at the target plus (0, 0, -5).
			Vector3 position = rotation * negDistance + target.position;

			transform.rotation = rotation;
			transform.position = position;
		}
		}
		else{
			transform.position = target.position;
			transform.rotation = target.rotation;
		}
	}

	/// <summary>
	/// Shifts the angle by 360 at most once, then clamps; e.g. 400 becomes 40, which stays inside
	/// the default -20 to 80 limits.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}

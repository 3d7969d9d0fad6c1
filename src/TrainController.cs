/*
 * Moves a train along the track and feeds its carriage: each frame it writes its pose into the
 * carriage's ring buffer, steers toward the connector it was last given, and stops at stations for
 * a set time before sounding the horn.
 */
using UnityEngine;

public class TrainController : MonoBehaviour {


	Rigidbody rb;
	public Transform destinationNode;
	public float speed = 2f;
	public float rotateSpeed = 2f;

	private float stationWaitTimer;
	public float stationWaitTime = 2f;
	bool isAtStation;
	Quaternion previousRotation;

	public int carriageDelay;
	int carriageIndex;
	bool carriageStarted;

	public CarriageController cc;

	public AudioSource trainHorn;




	// Use this for initialization
	void Start () {

		
		rb = GetComponent<Rigidbody> ();
		previousRotation = transform.rotation;
		cc = GetComponentInChildren<CarriageController>();
		 

		
		

	}
	
	// Update is called once per frame

	void Update() {

		// The pose is written once per Update; at the end of the buffer the index resets to 0
		// without writing that frame.
		if (cc.trainIndex < cc.carriagePositions.Length) {
			cc.carriagePositions [cc.trainIndex] = transform.position;
			cc.carriageRotations[cc.trainIndex] = transform.rotation;
			cc.trainIndex++;
		} else
			cc.trainIndex = 0;



		if (isAtStation == false) {
			if (destinationNode == null) {
				// Before any connector has given a destination, the train keeps driving along its
				// facing.
				rb.velocity = transform.TransformDirection (Vector3.forward * speed);
			} else {
				// The look point uses the train's own height, so it turns only about y.
				Vector3 lookTarget = new Vector3 (destinationNode.position.x, transform.position.y, destinationNode.position.z);
				transform.LookAt (lookTarget);
				rb.velocity = transform.TransformDirection (Vector3.forward * speed);
			}
		} else if (isAtStation == true) {

			stationWaitTimer += Time.deltaTime;
			if (rb.velocity != Vector3.zero) {
				rb.velocity = Vector3.zero;
			}

			if (stationWaitTimer >= stationWaitTime) {
				stationWaitTimer = 0;
				isAtStation = false;
				trainHorn.Play ();
			}
		}

		if(transform.rotation != previousRotation){
			cc.GetNewRotation(transform.position,transform.rotation);
			previousRotation = transform.rotation;
		}

	}



	void OnTriggerEnter(Collider other) {


		if (other.tag == "connector") {
			destinationNode = other.gameObject.GetComponent<ConnectorScript> ().nextConnector;
		}

		// OnTriggerEnter fires only on entry, so after the wait the train leaves the station
		// trigger without stopping again.
		if(other.tag == "station"){
			isAtStation = true;
		}





	}
}

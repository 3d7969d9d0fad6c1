/*
 * Makes a carriage trail its train along the same path: TrainController writes its pose into the
 * two ring buffers here, and FixedUpdate replays them a fixed number of slots behind.
 */
using UnityEngine;

public class CarriageController : MonoBehaviour {

	public bool isFollowing;
	Transform parentTrain;
	private Vector3 targetPosition;
	private Quaternion targetRotation;
	public Vector3[] carriagePositions;
	public Quaternion[] carriageRotations;
	public int carriageDelay;

	public int carriageIndex;
	public int trainIndex;



	// Use this for initialization
	void Start () {
		
		// Each buffer holds twice the delay in slots; e.g. a delay of 10 gives 20 slots, replayed
		// 10 writes behind the writer.
		carriagePositions = new Vector3[carriageDelay*2];
		carriageRotations = new Quaternion[carriageDelay*2];

		// The carriage must begin as a child of its train; it copies the train's pose, then
		// detaches so it moves freely in world space.
		parentTrain = transform.parent.transform;
		transform.position = parentTrain.position;
		transform.rotation = parentTrain.rotation;
		transform.parent = null;
	}
	
	void FixedUpdate () {
		// Replay starts once the train's write index has reached carriageDelay, and reads carriageDelay slots behind it.
		if (trainIndex >= carriageDelay){
			isFollowing = true;
			carriageIndex = trainIndex - carriageDelay;
		

		}
		if(isFollowing == true){
			if (carriageIndex < carriagePositions.Length){
			transform.position = carriagePositions[carriageIndex];
			transform.rotation = carriageRotations[carriageIndex];
			carriageIndex++;
			}
			else
				carriageIndex = 0;
		}
		


	}

	public void GetNewRotation(Vector3 v, Quaternion q){
		targetPosition = v;
		targetRotation = q;

	}


}

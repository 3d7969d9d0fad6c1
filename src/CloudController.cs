/*
 * Gives each spawned cloud a random mirrored or stretched shape and a random drift speed toward
 * negative z, and removes it when it touches another cloud.
 */
using UnityEngine;

public class CloudController : MonoBehaviour {

	Transform t;
	Rigidbody rb;
	
	public float minCloudSpeed;
	public float maxCloudSpeed;
	int[] flip = new int[4];



	void Start () {

		flip[0] = -1;
		flip[1] = 1;
		flip[2] = 2;
		flip[3] = -2;
		
		t = GetComponent<Transform> ();
		rb = GetComponent<Rigidbody>();

		// Width and height are each multiplied by one of -1, 1, 2 or -2, picked separately.
		t.localScale = new Vector3(t.localScale.x * flip[Random.Range(0,flip.Length)], t.localScale.y * flip[Random.Range(0,flip.Length)], t.localScale.z);
		rb.velocity = new Vector3(0, 0, -Random.Range(minCloudSpeed, maxCloudSpeed));


	}


	void Update () {
		
	}

	void OnTriggerEnter(Collider other){
		if(other.tag=="cloud"){
			Destroy(gameObject);
		}

	}




}

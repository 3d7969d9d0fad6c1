/*
 * Links a track connector to the neighbouring tile it touches and to that tile's child named
 * "connector", which trains steer toward next.
 */
using UnityEngine;

public class ConnectorScript : MonoBehaviour {

	public Transform connectedTo;
	public Transform nextConnector;
	public Collider[] hitColliders;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Connect(){

		hitColliders = Physics.OverlapSphere(transform.position, 1.0f, 1<<9);
		// The first layer-9 hit may be this connector's own parent tile, so the second hit is
		// taken instead.
		if (hitColliders[0].transform != transform.parent.transform) {
			connectedTo = hitColliders [0].transform;
		} else {
			connectedTo = hitColliders [1].transform;
		}
		nextConnector = connectedTo.Find ("connector");
	}


}

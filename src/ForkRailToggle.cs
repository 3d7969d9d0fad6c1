/*
 * Moves a fork's connector between two set local positions; clicking this object's parent switches
 * it, and an object tagged "connector" entering its trigger has its own toggle switched.
 */
using UnityEngine;

public class ForkRailToggle : MonoBehaviour {

	public Vector3[] connectorPositions;
	 
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		 if(Input.GetMouseButtonDown(0)){
			 RaycastHit hit;
             Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

             if(Physics.Raycast(ray, out hit)){
				 if(hit.transform == transform.parent){
					 Debug.Log("Switch");
					 Switch();
				 }
				 
			 }
		 }

		
	}

	public void Switch() {
		
		// Any position other than the first snaps back to the first.
		if (transform.localPosition == connectorPositions [0]) {
			transform.localPosition = connectorPositions [1];
		} else {
			transform.localPosition = connectorPositions [0];
		}

	}

	void OnTriggerEnter(Collider other) {
		
		if (other.tag == "connector") {

			// Switches the entering object's ForkRailToggle, not this one, so that object must
			// carry the component.
			other.gameObject.GetComponent<ForkRailToggle> ().Switch ();

		}

	}

}

using UnityEngine;

public class TreeSpawnScript : MonoBehaviour {

	public GameObject[] plants;


	// Use this for initialization
	void Start () {

		GameObject go = plants[Random.Range(0,plants.Length)];

		// Spawned as a child with its local pose kept, so it sits on this spawner's transform.
		Instantiate (go, transform, false);

	}
	
	// Update is called once per frame
	void Update () {
		
	}





}

/*
 * Runs scene-wide controls and background clouds: the cursor is locked, a coroutine keeps spawning
 * a random cloud prefab at a random point in a box after each random wait, and keys quit, reload
 * the scene, or show and hide the tutorial box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {


	public GameObject[] clouds;
	public float minCloudX;
	public float maxCloudX;
	public float minCloudY;
	public float maxCloudY;
	public float minCloudZ;
	public float maxCloudZ;
	public float minCloudSpawnWait;
	public float maxCloudSpawnWait;

	public GameObject tutorialBox;

	// Use this for initialization
	void Start () {
		Cursor.lockState = CursorLockMode.Locked;
		StartCoroutine (SpawnClouds ());
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKey("escape"))
            Application.Quit();

		if(Input.GetKey("r"))
			SceneManager.LoadScene(SceneManager.GetActiveScene().name); // return current scene

		if (Input.GetKeyDown ("h")) {
			tutorialBox.active = !tutorialBox.active;
		}

		
	}

	IEnumerator SpawnClouds(){
		while (true) {
			
			// The wait comes first, so no cloud appears until one interval has passed.
			yield return new WaitForSeconds (Random.Range(minCloudSpawnWait,maxCloudSpawnWait));
			Vector3 spawnPosition = new Vector3(Random.Range(minCloudX,maxCloudX), Random.Range(minCloudY,maxCloudY), Random.Range(minCloudZ,maxCloudZ));
			// The int overload of Random.Range excludes its upper bound, so the index stays within
			// the array.
			Instantiate (clouds[Random.Range(0,clouds.Length)], spawnPosition, Quaternion.identity);

		}
	}





}

/*
 * Lets the player lay a closed rail loop with the arrow keys: the object is a cursor that places
 * one tile per keypress, records each tile's cell, entry heading and station flag, and steps on.
 * Backspace or leaving the bounds undoes the last tile. When the cursor reaches the cell left of
 * the start station, a closing tile is placed; then connectors are linked, a train is spawned at
 * each station, empty grid cells get random buildings, the camera's MouseOrbitImproved is enabled
 * and the cursor and finish marker are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackCreator : MonoBehaviour
{

    public GameObject straight;
    public GameObject curveLU;
    public GameObject curveUL;
    public GameObject station;
    public GameObject trainHorizontal;
    public GameObject trainVertical;
    public GameObject[] buildings;
    public GameObject finishMarker;

    /// <summary>
    /// Results of the probe DeleteTile uses to find the tile to destroy.
    /// </summary>
    public Collider[] hitColliders;

    /// <summary>
    /// Moving the cursor outside these x and z bounds undoes the last tile; they also set the area
    /// filled with buildings.
    /// </summary>
    public float maxX = 50f;
    public float minX = -50f;
    public float maxZ = 50f;
    public float minZ = -50f;
    /// <summary>
    /// Height added to a station's position when its train is spawned.
    /// </summary>
    public float trainY;

    public float tileDistance = 10f;
    /// <summary>
    /// Capacity of the parallel tile arrays; SaveTile past 125 tiles has no slot.
    /// </summary>
    private int maxTiles = 125;
    /// <summary>
    /// Number of saved tiles and the next free slot; the start station is slot 0.
    /// </summary>
    private int currentTile = 0;
    private bool mapGenerated = false;
    /// <summary>
    /// Marks whether the tile being saved is a station; stations may not be placed back to back.
    /// </summary>
    private bool lastTileStation;

    /// <summary>
    /// Current heading, one of "right", "up", "down" or "left", compared as strings.
    /// </summary>
    public string direction = "right";

    bool[] stationTiles;

	private Vector3 startPosition;
    /// <summary>
    /// Cleared and never-used slots hold Vector3.zero; CheckForTile and SpawnOtherTiles scan every
    /// slot.
    /// </summary>
    private Vector3[] placedPositions;
    /// <summary>
    /// One list per heading, so SpawnTrains can choose the train prefab and rotation matching the
    /// station's direction.
    /// </summary>
    private List<Vector3> stationLPositions;
    private List<Vector3> stationUPositions;
    private List<Vector3> stationRPositions;
    private List<Vector3> stationDPositions;
    /// <summary>
    /// The heading the cursor had on entering each saved cell.
    /// </summary>
    private string[] placedDirections;
    private Vector3 left;
    private Vector3 right;
    private Vector3 up;
    private Vector3 down;

    public AudioSource deleteSound;



    // Use this for initialization
    void Start()
    {


        
        left = new Vector3(-tileDistance, 0, 0);
        right = new Vector3(tileDistance, 0, 0);
        up = new Vector3(0, 0, tileDistance);
        down = new Vector3(0, 0, -tileDistance);

        placedPositions = new Vector3[maxTiles];
        placedDirections = new string[maxTiles];

        stationTiles = new bool[maxTiles];

        stationUPositions = new List<Vector3>();
        stationLPositions = new List<Vector3>();
        stationDPositions = new List<Vector3>();
        stationRPositions = new List<Vector3>();


        startPosition = transform.position;


        // The start station faces the same way as tiles laid heading right, and the cursor then
        // steps one cell right of it.
        Instantiate (station, transform.position, Quaternion.Euler (0, 180, 0));
        stationRPositions.Add(transform.position);
		SaveTile ();
        
        
        transform.position += right;
    }

    // Update is called once per frame
    void Update()
    {

        // The loop closes on the first frame the cursor stands one cell left of the start while
        // heading right, up or down, with no keypress and no CheckForTile.
        if(transform.position == startPosition + left && !mapGenerated){

            if(direction == "right"){
                Instantiate(straight, transform.position, Quaternion.Euler(0, 180, 0));
                SaveTile();
                mapGenerated = true;
            }
            else if(direction == "up"){
                // Same piece and rotation used below for a turn from heading up to heading right.
                Instantiate(curveLU, transform.position, Quaternion.Euler(0, 90, 0));
                SaveTile();
                mapGenerated = true;
            }
            else if(direction == "down"){
                // Same piece and rotation used below for a turn from heading down to heading
                // right.
                Instantiate(curveUL, transform.position, Quaternion.Euler(0, -90, 0));
                SaveTile();
                mapGenerated = true;
            }

        }

		// Each heading has its own branch: tiles are rotated 180 for right, 90 for up, -90 for
		// down and 0 for left, and reversing prints a message and places nothing.
		if(!mapGenerated){
			if(direction == "right"){
				// Every key here requires the cursor's cell to be free; the tile is saved at this
				// cell before the cursor moves.
				if (Input.GetKeyDown ("right") && CheckForTile()) {
					Instantiate (straight, transform.position, Quaternion.Euler (0, 180, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += right;
				} 
				else if (Input.GetKeyDown ("up") && CheckForTile()) {
					// SaveTile runs before the heading changes, so the entry heading is stored;
					// DeleteTile restores it so the turn can be redone.
					Instantiate (curveUL, transform.position, Quaternion.Euler (0, 180, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += up;
					direction = "up";
				} 
				else if (Input.GetKeyDown ("down") && CheckForTile()) {
					Instantiate (curveLU, transform.position, Quaternion.Euler (0, 180, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += down;
					direction = "down";
				}
				else if (Input.GetKeyDown ("left") && CheckForTile()) {
					print("nope");
				}
				else if (Input.GetKeyDown("s") && CheckForTile() && stationTiles[currentTile-1] == false){
					Instantiate (station, transform.position, Quaternion.Euler (0, 180, 0));
					stationRPositions.Add(transform.position);
					lastTileStation = true;
					SaveTile ();
					transform.position += right;
				}
			}
			else if(direction == "up"){
				if (Input.GetKeyDown ("right") && CheckForTile()) {
					Instantiate (curveLU, transform.position, Quaternion.Euler (0, 90, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += right;
					direction = "right";
				} 
				else if (Input.GetKeyDown ("up") && CheckForTile()) {
					Instantiate (straight, transform.position, Quaternion.Euler (0, 90, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += up;
				} 
				else if (Input.GetKeyDown ("down") && CheckForTile()) {
					print("nope");
				}
				else if (Input.GetKeyDown ("left") && CheckForTile()) {
					Instantiate (curveUL, transform.position, Quaternion.Euler (0, 90, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += left;
					direction = "left";
				}
				else if (Input.GetKeyDown("s") && CheckForTile() && stationTiles[currentTile-1] == false){
					Instantiate (station, transform.position, Quaternion.Euler (0, 90, 0));
					stationUPositions.Add(transform.position);
					lastTileStation = true;
					SaveTile ();
					transform.position += up;
				}
			}
			else if(direction == "down"){
				if (Input.GetKeyDown ("right") && CheckForTile()) {
					Instantiate (curveUL, transform.position, Quaternion.Euler (0, -90, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += right;
					direction = "right";
				} 
				else if (Input.GetKeyDown ("up") && CheckForTile()) {
					print("nope");
				} 
				else if (Input.GetKeyDown ("down") && CheckForTile()) {
					Instantiate (straight, transform.position, Quaternion.Euler (0, -90, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += down;
				} 
				else if (Input.GetKeyDown ("left") && CheckForTile()) {
					Instantiate (curveLU, transform.position, Quaternion.Euler (0, -90, 0));
					lastTileStation = false;
					SaveTile ();
					transform.position += left;
					direction = "left";
				}
				else if (Input.GetKeyDown("s") && CheckForTile() && stationTiles[currentTile-1] == false){
					Instantiate (station, transform.position, Quaternion.Euler (0, -90, 0));
					stationDPositions.Add(transform.position);
					lastTileStation = true;
					SaveTile ();
					transform.position += down;
				}
			}
			else if(direction == "left"){
				if (Input.GetKeyDown ("right") && CheckForTile()) {
					print("nope");
				} 
				else if (Input.GetKeyDown ("up") && CheckForTile()) {
					Instantiate (curveLU, transform.position, Quaternion.Euler (Vector3.zero));
					lastTileStation = false;
					SaveTile ();
					transform.position += up;
					direction = "up";
				} 
				else if (Input.GetKeyDown ("down") && CheckForTile()) {
					Instantiate (curveUL, transform.position, Quaternion.Euler (Vector3.zero));
					lastTileStation = false;
					SaveTile ();
					transform.position += down;
					direction = "down";
				} 
				else if (Input.GetKeyDown ("left") && CheckForTile()) {
					Instantiate (straight, transform.position, Quaternion.Euler (Vector3.zero));
					lastTileStation = false;
					SaveTile ();
					transform.position += left;
				}
				else if (Input.GetKeyDown("s") && CheckForTile() && stationTiles[currentTile-1] == false){
					Instantiate (station, transform.position, Quaternion.Euler (Vector3.zero));
					stationLPositions.Add(transform.position);
					lastTileStation = true;
					SaveTile ();
					transform.position += left;
				}
			}

            // Bounds are checked after this frame's move; e.g. with maxX 50 and step 10, a tile at
            // x 50 laid heading right leaves the cursor at 60, and DeleteTile then removes that x
            // 50 tile.
            if (Input.GetKeyDown(KeyCode.Backspace) || transform.position.x > maxX || transform.position.x < minX || transform.position.z > maxZ || transform.position.z < minZ)
            {
                DeleteTile();
            }
		} 
		else{
            // Runs in the same frame that sets mapGenerated, since the check above already sees
            // the new value.
            MakeConnections();
            SpawnTrains();
            SpawnOtherTiles();

            GameObject.Find("Main Camera").GetComponent<MouseOrbitImproved>().enabled = true;
            Destroy(finishMarker);
            // Destroy takes effect at the end of this frame, which ends these updates.
            Destroy(gameObject);
		}

    }

	void SaveTile(){

		placedPositions [currentTile] = transform.position;
        placedDirections[currentTile] = direction;
        stationTiles [currentTile] = lastTileStation;
		currentTile += 1;

	}

    void DeleteTile()
    {
        // The start station, tile 0, stays.
        if (currentTile <= 1)
            return;
        deleteSound.Play();

        // Steps back to the last saved cell; for a cursor beyond it, that is the tile just placed.
        currentTile -= 1;
        transform.position = placedPositions[currentTile];

        // Takes the first layer-9 collider within 1 unit of that cell as the tile to remove, so at
        // least one must be there.
        hitColliders = Physics.OverlapSphere(transform.position, 1.0f, 1 << 9);
        Destroy(hitColliders[0].gameObject);

        // Zeroing the slot lets CheckForTile accept this cell again.
        placedPositions[currentTile] = Vector3.zero;
        // Restores the heading the cursor had on entering, so the same keys redo the tile.
        direction = placedDirections[currentTile];
        // A removed station spawns no train.
        stationLPositions.Remove(transform.position);
        // Remove drops only the first equal entry and does nothing in lists without this cell.
        stationUPositions.Remove(transform.position);
        stationRPositions.Remove(transform.position);
        stationDPositions.Remove(transform.position);



    }

	bool CheckForTile(){
		bool available = true;
		// Scans all slots with no early exit; Vector3 equality tolerates tiny float differences.
		for(var i = 0; i<placedPositions.Length;i++){
			if(transform.position == placedPositions[i])
				available = false;
		}

		return available;
	}

    void MakeConnections(){

        print("connected");
        GameObject[] connectors = GameObject.FindGameObjectsWithTag("connector");
        for(var i=0; i<connectors.Length;i++){

            connectors[i].GetComponent<ConnectorScript>().Connect();
        }

    }

    /// <summary>
    /// One train per remaining station, the start station included, raised by trainY; left and down
    /// use fixed rotations, up and right the prefab's own.
    /// </summary>
    void SpawnTrains(){

        

		foreach(Vector3 stationPosition in stationLPositions){
            Vector3 spawnPosition = new Vector3(stationPosition.x,stationPosition.y+trainY,stationPosition.z);
            
            Instantiate(trainHorizontal, spawnPosition, Quaternion.Euler(0,270,0));

        }

        foreach (Vector3 stationPosition in stationUPositions)
        {
            Vector3 spawnPosition = new Vector3(stationPosition.x, stationPosition.y + trainY, stationPosition.z);
            
            Instantiate(trainVertical, spawnPosition, trainVertical.transform.rotation);

        }

        foreach (Vector3 stationPosition in stationRPositions)
        {
            Vector3 spawnPosition = new Vector3(stationPosition.x, stationPosition.y + trainY, stationPosition.z);
            
            Instantiate(trainHorizontal, spawnPosition, trainHorizontal.transform.rotation);

        }


        foreach (Vector3 stationPosition in stationDPositions)
        {
            Vector3 spawnPosition = new Vector3(stationPosition.x, stationPosition.y + trainY, stationPosition.z);
            Instantiate(trainVertical, spawnPosition, Quaternion.Euler(0, 180, 0));

        }
    }

    void SpawnOtherTiles()
    {
        // Walks every grid cell in the bounds at the cursor's height; e.g. bounds of -50 to 50
        // with step 10 give 11 by 11, so 121 cells.
        for (float i = minZ; i <= maxZ; i += tileDistance)
        {
            for (float j = minX; j <= maxX; j += tileDistance)
            {
                bool isTile = false;

                Vector3 spawnPosition = new Vector3(j, transform.position.y, i);

                for (var h = 0; h < placedPositions.Length; h++)
                {
					// A cell whose position matches any slot gets no building; every other cell
					// gets a random one.
					if(placedPositions[h] == spawnPosition)
                        isTile = true;
                }

                if(isTile == false){
                    var tile = buildings[Random.Range(0, buildings.Length)];
                    Instantiate(tile, spawnPosition, tile.transform.rotation);

                }

            }
        }



    }
    

}

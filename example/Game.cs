// The Unity player's part: builds the scene "Main" from blank placeholders, feeds the input given on
// the command line and runs the frames.
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Game
{
    /// <summary>
    /// Holder made by Build. Tile, Train and Make calls in Build parent their templates under it,
    /// and FindObjectsOfType and the frame loop skip anything below an inactive object. Build must
    /// set it before it calls Tile or Train, which read it.
    /// </summary>
    static Transform prefabs;

    /// <summary>
    /// The new object starts at the origin with no rotation, so assigning the parent keeps that
    /// pose. The next line then makes at the offset from the parent, or a world position when
    /// parent is null. A radius of zero, the default, adds no collider.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 at, float radius = 0, string tag = "Untagged", int layer = 0)
    {
        var made = new GameObject(name) { tag = tag, layer = layer };
        made.transform.parent = parent;
        made.transform.localPosition = at;
        if (radius > 0)
            made.AddComponent<Collider>().radius = radius;
        return made;
    }

    // A track tile; its connector sits at the exit that TrackCreator's rotations expect.
    static GameObject Tile(string name, Vector3 connectorAt)
    {
        // Tiles get a radius 5 collider on layer 9, the same as the fork in Build.
        var tile = Make(name, prefabs, Vector3.zero, 5, layer: 9);
        // The connector is a small collider tagged connector, placed 5 from the tile's centre.
        Make("connector", tile.transform, connectorAt, 0.5f, "connector").AddComponent<ConnectorScript>();
        return tile;
    }

    static GameObject Train(string name, float yaw)
    {
        var train = Make(name, prefabs, Vector3.zero, 0.5f, "train");
        // Build passes 90 for the horizontal train and 0 for the vertical one.
        train.transform.rotation = Quaternion.Euler(0, yaw, 0);
        train.AddComponent<Rigidbody>();
        // The horn is an AudioSource on the train itself. In the stub its Play prints the copy's
        // own name, and the train test counts those lines.
        train.AddComponent<TrainController>().trainHorn = train.AddComponent<AudioSource>();
        // The carriage test expects the carriage at the position its train had 25 frames earlier.
        Make("carriage", train.transform, Vector3.zero).AddComponent<CarriageController>().carriageDelay = 25;
        return train;
    }

    // The scene "Main"; prefabs sit under an inactive holder, so only their copies play.
    public static void Build()
    {
        prefabs = new GameObject("prefabs") { active = false }.transform;
        var station = Tile("station", new Vector3(-5, 0, 0));
        Make("platform", station.transform, Vector3.zero, 0.5f, "station");
        var tree = Make("tree", prefabs, Vector3.zero);
        tree.AddComponent<SpriteBillboardScript>().onlyRotateOnY = true;
        var building = Make("building", prefabs, Vector3.zero);
        Make("tree spawner", building.transform, Vector3.zero).AddComponent<TreeSpawnScript>().plants = new[] { tree };
        var cloud = Make("cloud", prefabs, Vector3.zero, 3, "cloud");
        cloud.AddComponent<Rigidbody>();
        var drift = cloud.AddComponent<CloudController>();
        drift.minCloudSpeed = 1;
        drift.maxCloudSpeed = 3;
        cloud.AddComponent<SpriteBillboardScript>();

        // The fork is a live scene object, not a template. The fork test's click reaches it
        // through the centre of the camera's view.
        var fork = Make("fork", null, new Vector3(0, 0, -70), 5, layer: 9);
        Make("connector", fork.transform, new Vector3(-5, 0, 0), 0.5f).AddComponent<ForkRailToggle>().connectorPositions =
            new[] { new Vector3(-5, 0, 0), new Vector3(0, 0, 5) };
        var camera = Make("Main Camera", null, new Vector3(0, 10, -80), tag: "MainCamera");
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);
        camera.AddComponent<Camera>();
        var orbit = camera.AddComponent<MouseOrbitImproved>();
        // Orbiting starts off. The loop test expects it to be on once the track is closed.
        orbit.enabled = false;
        orbit.target = fork.transform;
        orbit.distance = 10;

        var creator = Make("TrackCreator", null, Vector3.zero).AddComponent<TrackCreator>();
        creator.straight = Tile("straight", new Vector3(-5, 0, 0));
        creator.curveLU = Tile("curveLU", new Vector3(0, 0, 5));
        creator.curveUL = Tile("curveUL", new Vector3(0, 0, -5));
        creator.station = station;
        creator.trainHorizontal = Train("trainHorizontal", 90);
        creator.trainVertical = Train("trainVertical", 0);
        creator.buildings = new[] { building };
        creator.trainY = 0.5f;
        creator.deleteSound = creator.gameObject.AddComponent<AudioSource>();
        // The loop test expects this marker to be gone once the track is closed.
        creator.finishMarker = Make("finish marker", null, new Vector3(-10, 0, 0));

        var game = Make("GameController", null, Vector3.zero).AddComponent<GameController>();
        game.clouds = new[] { cloud };
        // These ranges bound where a new cloud appears. The cloud test checks each cloud's first
        // position against them.
        game.minCloudX = -50;
        game.maxCloudX = 50;
        game.minCloudY = 20;
        game.maxCloudY = 30;
        game.minCloudZ = 60;
        game.maxCloudZ = 80;
        game.minCloudSpawnWait = 1;
        game.maxCloudSpawnWait = 3;
        game.tutorialBox = Make("tutorial", null, Vector3.zero);
    }

    // Loads "Main" afresh, then runs the words.
    public static void Play(params string[] words)
    {
        // LoadScene only marks the scene as pending. Flush then removes every object, including
        // templates left by an earlier Play, and calls this builder, so each Play starts from a
        // fresh scene.
        SceneManager.builders["Main"] = Build;
        // Seeding before the build makes every run draw the same random values, and the tests'
        // fixed counts depend on that.
        Random.InitState(1);
        // Reset because an earlier run may have quit through Application.Quit.
        Application.isPlaying = true;
        SceneManager.LoadScene("Main");
        PlayerLoop.Flush();
        Run(words);
    }

    // Each word is one frame of input; "wait:N" runs N frames; "dump" prints the active objects.
    public static void Run(params string[] words)
    {
        foreach (var word in words)
        {
            // "mouse:0,-100" splits into mouse, 0 and -100. A word with no separator stays a
            // single part.
            var parts = word.Split(':', ',');
            // A dump runs no frame. A wait stops early if one of its frames quits the game.
            if (word == "dump")
                foreach (var g in Object.FindObjectsOfType<GameObject>())
                    System.Console.WriteLine($"{g.name} [{g.tag}] at {g.transform.position} euler {g.transform.eulerAngles}");
            else if (parts[0] == "wait")
                for (int i = int.Parse(parts[1]); i > 0 && Application.isPlaying; i--)
                    PlayerLoop.RunFrame();
            else
            {
                // Mouse and scroll words set axes instead of keys. Any other word is held as a key
                // of that name, and click becomes mouse 0, which GetMouseButtonDown(0) reads.
                if (parts[0] == "mouse")
                {
                    Input.axes["Mouse X"] = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    Input.axes["Mouse Y"] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                }
                else if (parts[0] == "scroll")
                    Input.axes["Mouse ScrollWheel"] = float.Parse(parts[1], CultureInfo.InvariantCulture);
                else
                    Input.keys.Add(word == "click" ? "mouse 0" : word);
                // The input lasts exactly one frame. Clearing it afterwards means the next frame
                // sees no key or axis held.
                PlayerLoop.RunFrame();
                Input.keys.Clear();
                Input.axes.Clear();
            }
            // Once a frame has quit, the remaining words are dropped. The quit test relies on
            // this.
            if (!Application.isPlaying)
                return;
        }
    }

    /// <summary>
    /// The command line's arguments are played as words, in order.
    /// </summary>
    public static void Main(string[] args) => Play(args);
}

// Tests of the game, each run through the example's scene and player with the words a user gives it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts with Play, which reloads the scene, and then reads or drives the engine's
/// shared static state. That is why the assembly attribute makes xUnit run the tests one at a time.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Lays tiles round a rectangle with centres from x 0 to 20 and z 0 to 10, as the first test
    /// shows for the first five words. Down closes the loop, and one more frame follows.
    /// </summary>
    static readonly string[] Loop = { "right", "up", "left", "left", "s", "down", "wait:1" };

    /// <summary>
    /// Writer for the latest Play. It stays the console output, so text printed by later Game.Run
    /// calls lands in it too.
    /// </summary>
    static StringWriter printed;

    static string Play(params string[] words)
    {
        // Redirected before the scene loads, so prints from the first frame are caught.
        System.Console.SetOut(printed = new StringWriter());
        Game.Play(words);
        return printed.ToString();
    }

    /// <summary>
    /// Active objects only, so templates under the inactive holder never count.
    /// </summary>
    static GameObject[] Named(string name) => Object.FindObjectsOfType<GameObject>().Where(g => g.name == name).ToArray();

    /// <summary>
    /// Reads the first TrackCreator and throws when none is active, as after the loop closes.
    /// </summary>
    static Vector3 Cursor => Object.FindObjectsOfType<TrackCreator>()[0].transform.position;

    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) =>
        Assert.True((expected - actual).magnitude <= within, $"expected {expected}, got {actual}");

    [Fact]
    public void ArrowsAndStationKeyLayTiles()
    {
        Play("right", "up", "left", "left", "s");
        // Each clone with its position and yaw, in creation order.
        var laid = Object.FindObjectsOfType<GameObject>().Where(g => g.name.EndsWith("(Clone)"))
            .Select(g => $"{g.name} {g.transform.position} {g.transform.eulerAngles.y:F0}");
        Assert.Equal(new[] {
            "station(Clone) (0.0, 0.0, 0.0) 180", "straight(Clone) (10.0, 0.0, 0.0) 180", "curveUL(Clone) (20.0, 0.0, 0.0) 180",
            "curveUL(Clone) (20.0, 0.0, 10.0) 90", "straight(Clone) (10.0, 0.0, 10.0) 0", "station(Clone) (0.0, 0.0, 10.0) 0" }, laid);
        // The cursor ends one cell past the last station.
        Near(new Vector3(-10, 0, 10), Cursor);
    }

    [Fact]
    public void RefusedMovesLayNothing()
    {
        // A refused first move prints nope and leaves exactly one station.
        Assert.Contains("nope", Play("left"));
        Assert.Single(Named("station(Clone)"));
        Play("s", "s");
        Assert.Equal(2, Named("station(Clone)").Length);
        // Up, left, down, down lays three curves and brings the cursor back to the origin.
        Play("up", "left", "down", "down");
        Assert.Equal(3, Named("curveUL(Clone)").Length);
        Near(Vector3.zero, Cursor);
    }

    [Fact]
    public void BackspaceAndLeavingTheBoundsUndo()
    {
        // Backspace plays the TrackCreator's AudioSource, whose stub prints this line. It also
        // removes the curve and restores the cursor and direction.
        Assert.Contains("TrackCreator plays its sound", Play("right", "up", "backspace"));
        Assert.Empty(Named("curveUL(Clone)"));
        Near(new Vector3(20, 0, 0), Cursor);
        Assert.Equal("right", Object.FindObjectsOfType<TrackCreator>()[0].direction);
        // Five rights must leave four straights, with the cursor at x 50.
        Play("right", "right", "right", "right", "right");
        Assert.Equal(4, Named("straight(Clone)").Length);
        Near(new Vector3(50, 0, 0), Cursor);
        // Backspacing past the first tile must print no exception.
        Assert.DoesNotContain("Exception", Play("backspace", "backspace", "right", "backspace", "backspace"));
        Assert.Single(Named("station(Clone)"));
        Near(new Vector3(10, 0, 0), Cursor);
        Play(new[] { "s", "backspace" }.Concat(Loop).ToArray());
        Assert.Equal(2, Object.FindObjectsOfType<TrainController>().Length);
    }

    [Fact]
    public void ClosingTheLoopBuildsTheMap()
    {
        Assert.Contains("connected", Play(Loop));
        var connectors = Object.FindObjectsOfType<ConnectorScript>();
        Assert.Equal(8, connectors.Length);
        // A connector 5 from its tile's centre gives, by position * 2 - parent, a point 10 further
        // along. That point is the centre of the tile its next connector must belong to.
        foreach (var c in connectors)
            Near(c.transform.position * 2 - c.transform.parent.position, c.nextConnector.parent.position);
        var trains = Object.FindObjectsOfType<TrainController>().Select(t => $"{t.transform.position} {t.transform.eulerAngles.y:F0}");
        // Both trains sit at trainY, 0.5, over the two stations, facing opposite ways.
        Assert.Equal(new[] { "(0.0, 0.5, 10.0) 270", "(0.0, 0.5, 0.0) 90" }, trains);
        // Counts such as 113 hold only because Play seeds Random with 1.
        Assert.Equal(113, Named("building(Clone)").Length);
        Assert.True(GameObject.Find("Main Camera").GetComponent<MouseOrbitImproved>().enabled);
        Assert.Null(GameObject.Find("finish marker"));
        Assert.Empty(Object.FindObjectsOfType<TrackCreator>());
    }

    [Fact]
    public void TrainsGoRoundTheLoopAndStopAtStations()
    {
        Play(Loop);
        var train = Object.FindObjectsOfType<TrainController>()[1].transform;
        var cells = new HashSet<(int, int)>();
        int still = 0, longestStop = 0;
        // 2200 frames of 0.02 s make 44 s. Each frame the train is rounded to a 10 unit grid cell,
        // and frames without movement are counted in a run.
        for (int frame = 0; frame < 2200; frame++)
        {
            var before = train.position;
            Game.Run("wait:1");
            cells.Add(((int)System.MathF.Round(train.position.x / 10), (int)System.MathF.Round(train.position.z / 10)));
            still = train.position == before ? still + 1 : 0;
            longestStop = System.Math.Max(longestStop, still);
        }
        Assert.Equal(new[] { (-1, 0), (-1, 1), (0, 0), (0, 1), (1, 0), (1, 1), (2, 0), (2, 1) }, cells.OrderBy(c => c));
        // The longest stop is 99 to 103 frames, about 2 s.
        Assert.InRange(longestStop, 99, 103);
        // Splitting gives one more piece than the number of occurrences, so more than 4 pieces
        // means at least four horn plays.
        Assert.True(printed.ToString().Split("trainHorizontal(Clone) plays its sound").Length > 4);
    }

    [Fact]
    public void CarriageTrailsItsTrain()
    {
        Play(Loop);
        var trains = Object.FindObjectsOfType<TrainController>();
        var history = trains.Select(t => new List<Vector3>()).ToArray();
        for (int frame = 0; frame < 600; frame++)
        {
            Game.Run("wait:1");
            for (int i = 0; i < trains.Length; i++)
            {
                var carriage = trains[i].cc.transform.position;
                history[i].Add(trains[i].transform.position);
                // The carriage must never be at the origin. From frame 25 on, it must lie within
                // 0.05 of where its train was 25 frames before, matching carriageDelay in
                // Game.Train.
                Assert.NotEqual(Vector3.zero, carriage);
                if (frame >= 25)
                    Near(history[i][frame - 25], carriage, 0.05f);
            }
        }
        // By the end the carriage is no longer a child of its train.
        Assert.Null(trains[0].cc.transform.parent);
    }

    [Fact]
    public void CameraOrbitsZoomsFollowsAndCyclesTargets()
    {
        Play(Loop);
        var camera = GameObject.Find("Main Camera").transform;
        var orbit = camera.GetComponent<MouseOrbitImproved>();
        var fork = GameObject.Find("fork").transform;
        // One frame of mouse movement must leave the camera pitched 80 degrees and still 10 from
        // the fork.
        Game.Run("mouse:0,-100");
        Near(new Vector3(80, 0, 0), camera.eulerAngles);
        Assert.Equal(10, (camera.position - fork.position).magnitude, 3);
        // Scrolling out, then a small sideways move, must give a distance of 15 and a yaw of 36.
        Game.Run("scroll:-10", "mouse:1,0");
        Assert.Equal(15, (camera.position - fork.position).magnitude, 3);
        Assert.Equal(36, camera.eulerAngles.y, 2);
        // Space must put the camera at the fork. A second space and a click then target the first
        // train, and two more clicks come back to the fork.
        Game.Run("space");
        Near(fork.position, camera.position);
        Game.Run("space", "click");
        Assert.Equal(Object.FindObjectsOfType<TrainController>()[0].transform, orbit.target);
        Game.Run("click", "click");
        Assert.Equal(fork, orbit.target);
    }

    [Fact]
    public void ForkSwitchesByClickAndByAConnector()
    {
        // The centre ray of a camera at (0, 10, -80) pitched 45 degrees drops 10 while going 10
        // forward. It therefore reaches the fork at (0, 0, -70).
        Assert.Contains("Switch", Play("click"));
        var fork = GameObject.Find("fork");
        Near(new Vector3(0, 0, 5), fork.transform.Find("connector").localPosition);
        // A copy made after the click keeps the connector at (0, 0, 5) in the same place. Tagging
        // it and adding a Rigidbody lets the stub physics report its overlap with the original's
        // connector, and the test expects that to flip the copy back.
        var other = Object.Instantiate(fork).transform.Find("connector");
        other.gameObject.tag = "connector";
        other.gameObject.AddComponent<Rigidbody>();
        Game.Run("wait:1");
        Near(new Vector3(-5, 0, 0), other.localPosition);
    }

    [Fact]
    public void CloudsSpawnDriftAndVanishOnTouch()
    {
        // Play with no words only loads the scene. The loop then runs 600 frames, 12 s.
        Play();
        var seen = new Dictionary<GameObject, int>();
        for (int frame = 0; frame < 600; frame++)
        {
            Game.Run("wait:1");
            foreach (var cloud in Named("cloud(Clone)"))
            {
                var p = cloud.transform.position;
                // A cloud's first sighting must lie inside Build's spawn ranges. After that it
                // must move towards -z at 1 to 3 and have an x scale of 1 or 2, of either sign.
                if (seen.TryAdd(cloud, frame))
                    Assert.True(p.x >= -50 && p.x <= 50 && p.y >= 20 && p.y <= 30 && p.z >= 60 && p.z <= 80);
                else
                {
                    Assert.InRange(-cloud.GetComponent<Rigidbody>().velocity.z, 1, 3);
                    Assert.Contains(System.Math.Abs(cloud.transform.localScale.x), new[] { 1f, 2f });
                }
            }
        }
        // Frame 0 is prepended so the first gap counts from the start. Waits of 1 to 3 s are 50 to
        // 150 frames, with one frame of slack each way.
        var spawned = seen.Values.Prepend(0).ToArray();
        Assert.True(spawned.Length > 3);
        for (int i = 1; i < spawned.Length; i++)
            Assert.InRange(spawned[i] - spawned[i - 1], 49, 151);
        var prefab = Object.FindObjectsOfType<GameController>()[0].clouds[0];
        // Two clouds 1 apart overlap, since each has radius 3, and both have Rigidbodies, so one
        // frame later both must be gone. At z 200 they are away from spawned clouds.
        var a = Object.Instantiate(prefab, new Vector3(0, 25, 200), Quaternion.identity);
        var b = Object.Instantiate(prefab, new Vector3(1, 25, 200), Quaternion.identity);
        Game.Run("wait:1");
        Assert.DoesNotContain(a, Named("cloud(Clone)"));
        Assert.DoesNotContain(b, Named("cloud(Clone)"));
    }

    [Fact]
    public void GameKeysToggleTutorialReloadAndQuit()
    {
        // One h hides the tutorial and locks the cursor. A second h shows the tutorial again.
        Play("h");
        var tutorial = Object.FindObjectsOfType<GameController>()[0].tutorialBox;
        Assert.False(tutorial.active);
        Assert.Equal(CursorLockMode.Locked, UnityEngine.Cursor.lockState);
        Game.Run("h");
        Assert.True(tutorial.active);
        // R reloads the scene, dropping the straights and resetting the cursor.
        Play("right", "right", "r");
        Assert.Empty(Named("straight(Clone)"));
        Near(Vector3.zero, Cursor);
        // Escape quits, so Run drops the right that follows.
        Play("escape", "right");
        Assert.False(Application.isPlaying);
        Assert.Empty(Named("straight(Clone)"));
    }

    [Fact]
    public void BillboardsFaceTheCamera()
    {
        Play(Loop);
        var prefab = Object.FindObjectsOfType<GameController>()[0].clouds[0];
        // A cloud must face the camera fully. The 113 trees, set to turn only about y, must face
        // it on the level.
        var cloud = Object.Instantiate(prefab, new Vector3(0, 25, 70), Quaternion.identity).transform;
        Game.Run("wait:3");
        var camera = GameObject.Find("Main Camera").transform.position;
        Near((camera - cloud.position) * (1 / (camera - cloud.position).magnitude), cloud.rotation * Vector3.forward);
        var trees = Named("tree(Clone)");
        Assert.Equal(113, trees.Length);
        foreach (var tree in trees.Select(t => t.transform))
        {
            var level = new Vector3(camera.x - tree.position.x, 0, camera.z - tree.position.z);
            Near(level * (1 / level.magnitude), tree.rotation * Vector3.forward);
        }
    }

    [Fact]
    public void EachSpawnerHoldsOnePlant()
    {
        Play(Loop);
        Game.Run("wait:1");
        // Each spawner's tree copy must sit exactly at the spawner.
        foreach (var spawner in Named("tree spawner"))
            Near(spawner.transform.position, spawner.transform.Find("tree(Clone)").position);
    }

    [Fact]
    public void ClampAngleWrapsOnceThenClamps()
    {
        // Only one wrap by 360 is applied: 370 gives 10 and -370 gives -10 before clamping. With a
        // wide range, 730 gives 370.
        Assert.Equal(10, MouseOrbitImproved.ClampAngle(370, -20, 80));
        Assert.Equal(-10, MouseOrbitImproved.ClampAngle(-370, -20, 80));
        Assert.Equal(80, MouseOrbitImproved.ClampAngle(100, -20, 80));
        Assert.Equal(-20, MouseOrbitImproved.ClampAngle(-30, -20, 80));
        Assert.Equal(370, MouseOrbitImproved.ClampAngle(730, -400, 400));
    }
}

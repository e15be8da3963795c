/*
 * Drives the game through the example host. Each test loads a scene with Engine.Load, then feeds
 * commands with Game.Run or steps Engine.Frame itself. It then checks the scene objects, the score
 * boards, the data file and, in two tests, the run log on an FTP server. The static constructor
 * points the data folder at a fresh temporary folder and registers the scenes once. The instance
 * constructor lets go of the mouse before every test. The engine and Game keep static state, so
 * the tests run one at a time, and each begins by loading a scene.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in holds static state (time, input, the scene).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the example host joins it: its scenes, run by the stand-in's frame loop and mouse.
/// </summary>
public class GameTests
{
    /// <summary>
    /// One folder per test run, shared by all tests; the data file lives in it.
    /// </summary>
    private static readonly string dataFolder = Directory.CreateTempSubdirectory("rooftops-tests").FullName;

    private static string DataFile => Path.Combine(dataFolder, "data.txt");

    /// <summary>
    /// Game.hero is replaced at each game-scene build, so this always reads the current hero.
    /// </summary>
    private static Transform Hero => Game.hero.transform;

    static GameTests()
    {
        // Application.persistentDataPath reads the variable on each access, so setting it here,
        // before any scene runs, is enough.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataFolder);
        Game.RegisterScenes();
    }

    public GameTests()
    {
        // Without this, a button still held from the previous test would hide the next press's
        // GetMouseButtonDown.
        Game.Run("release");
    }

    /// <summary>
    /// A first launch, which leaves the game scene that the new player's id picks started.
    /// </summary>
    private static void Launch()
    {
        // Deleting the file makes this a first launch. "wait 0.05" runs 3 frames. The first ends
        // with the load of the game scene, and the next ones start its behaviours.
        File.Delete(DataFile);
        Engine.Load(0);
        Game.Run("wait 0.05");
    }

    /// <summary>
    /// Loads the game scene directly, without the launch scene or the data file, and starts the run
    /// with Jump.
    /// </summary>
    private static void Play(int scene)
    {
        Engine.Load(scene);
        Game.Run("key Jump");
    }

    /// <summary>
    /// Runs three frames: press at the start, hold at the end point, then release there.
    /// </summary>
    private static void Drag(int x, int y, int toX, int toY)
    {
        Game.Run("press " + x + " " + y);
        Game.Run("move " + toX + " " + toY);
        Game.Run("release");
    }

    private static void RunToDeath()
    {
        // 3600 frames are 60 seconds of play. The loop stops at the first frame that shows the
        // retry canvas.
        for (int frame = 0; frame < 3600 && !Game.retryCanvas.enabled; frame++)
        {
            Engine.Frame(Game.FrameTime);
        }
        Assert.True(Game.retryCanvas.enabled);
    }

    /// <summary>
    /// Only Instantiate copies carry the suffix, so prefabs are never returned.
    /// </summary>
    private static List<GameObject> Named(params string[] prefabs)
    {
        return Engine.scene.Where(o => prefabs.Any(p => o.name == p + "(Clone)")).ToList();
    }

    [Fact]
    public void LaunchStoresAPlayerCountsSessionsAndLoadsTheSceneOfTheIdsParity()
    {
        File.Delete(DataFile);
        Engine.Load(0);
        Game.Run("wait 0.02");
        var data = File.ReadAllLines(DataFile);
        Assert.Equal("1", data[1]);
        Assert.Equal(int.Parse(data[0]) % 2 == 0 ? 1 : 2, Engine.sceneIndex);
        Engine.Load(0);
        Game.Run("wait 0.02");
        Assert.Equal(new[] { data[0], "2" }, File.ReadAllLines(DataFile).Take(2));
    }

    [Fact]
    public void TheHeroWaitsBehindTheStartScreenUntilPlayIsClickedOrJumpPressed()
    {
        foreach (var start in new[] { "click Play", "key Jump" })
        {
            Engine.Load(1);
            Game.Run("wait 1");
            Assert.True(Game.startCanvas.enabled && !Game.gameCanvas.enabled);
            // Behind the start screen the hero stays where BuildGameScene put it.
            Assert.Equal(0.5f, Hero.position.z);
            Game.Run(start);
            Game.Run("wait 1");
            Assert.True(Game.gameCanvas.enabled && !Game.startCanvas.enabled);
            Assert.True(Hero.position.z > 3);
        }
    }

    [Fact]
    public void TheSpeedRisesOnMovesTimePointsFromPlayAndIsSlowInTheAir()
    {
        // Time behind the start screen doesn't count.
        Engine.Load(1);
        Game.Run("wait 10");
        Game.Run("key Jump");
        float begin = Time.time;
        var movement = Game.hero.GetComponent<move>();
        // The hero is put back after each frame, so that it runs on the first rooftop for ever.
        float SpeedAt(float seconds)
        {
            float speed = 0;
            while (Time.time - begin < seconds)
            {
                float z = Hero.position.z;
                Engine.Frame(Game.FrameTime);
                // The speed is the z gained in one frame divided by the frame time; slowSpeed 4
                // means 4/60 per frame.
                speed = (Hero.position.z - z) / Game.FrameTime;
                Hero.position = new Vector3(Hero.position.x, Hero.position.y, z);
            }
            return speed;
        }
        Assert.Equal(movement.slowSpeed, SpeedAt(4), 2);
        // 10 s lies midway between endSlowSpeedTime 5 and mediumSpeedTime 15, hence (4 + 6) / 2 =
        // 5. Likewise 22.5 s lies midway between 15 and 30, hence (6 + 8) / 2 = 7.
        Assert.Equal((movement.slowSpeed + movement.mediumSpeed) / 2, SpeedAt(10), 1);
        Assert.Equal((movement.mediumSpeed + movement.fastSpeed) / 2, SpeedAt(22.5f), 1);
        Assert.Equal(movement.fastSpeed, SpeedAt(31), 2);
        // An upward drag jumps. 0.3 s later the hero is still in the air, where the speed drops to
        // slowSpeed.
        Drag(100, 100, 100, 300);
        Assert.Equal(movement.slowSpeed, SpeedAt(31.3f), 2);
    }

    [Fact]
    public void RooftopsAreLaidAheadInTheLanesWithJumpableGapsAndGoOnceFarBehind()
    {
        Engine.Load(1);
        Game.Run("wait 0.02");
        var first = Rooftops();
        Engine.Load(1);
        Game.Run("wait 0.02");
        Assert.Equal(first, Rooftops());
        // A jump far ahead, then one frame, so that generation catches up with the hero.
        Hero.position = new Vector3(0, 10.5f, 60);
        Game.Run("wait 0.02");
        var world = Game.hero.GetComponent<WorldGen>();
        foreach (var (rooftops, heroZ) in new[] { (first, 0.5f), (Rooftops(), 60) })
        {
            Assert.All(rooftops, r => Assert.Contains(Math.Round(r.x, 2), new[] { -2.7, 0, 2.7 }));
            for (int i = 1; i < rooftops.Count; i++)
            {
                // Each rooftop spans z ± its localScale.y. The gap is therefore this rooftop's
                // near end minus the previous one's far end, and it must lie between 0.5 and 1.5
                // with a little slack for rounding.
                Assert.InRange(rooftops[i].z - rooftops[i].scale - rooftops[i - 1].z - rooftops[i - 1].scale, 0.4999f, 1.5001f);
            }
            Assert.True(rooftops.Last().z >= heroZ + world.minGenAdvance);
            Assert.InRange(rooftops[0].z, heroZ - world.maxGenLag, heroZ + 4);
        }
    }

    private static List<(float x, float z, float scale)> Rooftops()
    {
        return Named("Rooftop").Select(r => (r.transform.position.x, r.transform.position.z, r.transform.localScale.y)).OrderBy(r => r.z).ToList();
    }

    [Fact]
    public void BackgroundRowsFitTheirRoadsHoldTowersBesideRooftopsAndFollowTheHero()
    {
        Engine.Load(1);
        Game.Run("wait 0.02");
        CheckBackground();
        Hero.position = new Vector3(0, 10.5f, 60);
        Game.Run("wait 0.02");
        CheckBackground();
    }

    private static void CheckBackground()
    {
        var world = Game.hero.GetComponent<WorldGen>();
        float heroZ = Hero.position.z;
        var tiles = Named(Game.TileNames);
        // Tiles are grouped into rows by z to one decimal; every row must be 13 tiles wide.
        var rows = tiles.GroupBy(t => Math.Round(t.transform.position.z, 1)).OrderBy(r => r.Key).ToList();
        Assert.All(rows, r => Assert.Equal(13, r.Count()));
        Assert.InRange(rows[0].Key, heroZ - world.maxGenLag, heroZ);
        Assert.True(rows.Last().Key >= heroZ + world.minGenAdvance - 3.3);
        var names = rows.Select(r => r.OrderBy(t => t.transform.position.x).Select(t => t.name.Replace("(Clone)", "")).ToArray()).ToArray();
        // Beyond the sides counts as road; the first and last rows lack a neighbour row.
        bool Road(int row, int column) => column < 0 || column > 12 || names[row][column] != "Sidewalk";
        for (int row = 1; row < names.Length - 1; row++)
        {
            for (int column = 0; column < 13; column++)
            {
                bool up = Road(row + 1, column), down = Road(row - 1, column);
                int roads = new[] { up, down, Road(row, column - 1), Road(row, column + 1) }.Count(road => road);
                // With one road neighbour the piece is a dead end, with three a T, with four a
                // crossing. With two, up equal to down means both are vertical or both horizontal,
                // so the piece is straight; otherwise it is a corner.
                var piece = roads == 1 ? "DeadEnd" : roads == 3 ? "TPoint" : roads == 4 ? "Crossing" : up == down ? "Straight" : "Corner";
                Assert.Equal(Road(row, column) ? piece : "Sidewalk", names[row][column]);
            }
        }
        var rooftops = Named("Rooftop");
        foreach (var tower in Named("Tower").Select(t => t.transform.position).Where(p => p.z >= heroZ))
        {
            // A tower at or ahead of the hero must lie within a rooftop's half-length plus half a
            // tile (1.35) in z. It must also stand exactly on a sidewalk tile.
            Assert.Contains(rooftops, r => Math.Abs(r.transform.position.z - tower.z) < r.transform.localScale.y + 1.35f);
            Assert.Contains(tiles, t => t.name == "Sidewalk(Clone)" && Math.Abs(t.transform.position.x - tower.x) + Math.Abs(t.transform.position.z - tower.z) < 0.01f);
        }
    }

    [Fact]
    public void BoardsShowTheScoreAndTheBestIsKeptStoredAndShownAtTheNextLaunch()
    {
        Launch();
        Game.Run("key Jump");
        Game.Run("wait 1");
        var boards = Game.scoreManager;
        // After one second every board shows the whole part of the hero's z.
        var score = ((int)Hero.position.z).ToString();
        Assert.Equal(new[] { score, score, score, score }, new[] { boards.scoreBoard1.text, boards.scoreBoard2.text, boards.highScoreBoard.text, Game.scoreBoard.text });
        RunToDeath();
        var best = boards.highScoreBoard.text;
        Game.Run("click Retry");
        Game.Run("wait 1");
        Assert.Equal(best, boards.highScoreBoard.text);
        // A second after the retry, the new score is still below the kept best.
        Assert.True(int.Parse(boards.scoreBoard1.text) < int.Parse(best));
        // The third line of the data file stores the best score.
        Assert.Equal(best, File.ReadAllLines(DataFile)[2]);
        Engine.Load(0);
        Game.Run("wait 0.05");
        Assert.Equal(best, Game.scoreManager.highScoreBoard.text);
    }

    [Fact]
    public void FallingOntoTheStreetShowsRetryAndRetryRunsAgainInANewWorld()
    {
        Play(1);
        var start = Hero.position;
        RunToDeath();
        // The hero rests on the street: a 1-high box on tiles whose top is at y = 0.
        Assert.Equal(0.5f, Hero.position.y, 2);
        var end = Hero.position;
        Game.Run("wait 1");
        // Once dead, the hero no longer moves.
        Assert.Equal(end, Hero.position);
        var oldRooftop = Named("Rooftop")[0];
        Game.Run("click Retry");
        Assert.True(Game.gameCanvas.enabled && !Game.retryCanvas.enabled);
        Assert.Equal((start.x, start.y), (Hero.position.x, Hero.position.y));
        // The click runs one frame, so z may already have grown a little.
        Assert.InRange(Hero.position.z, start.z, start.z + 0.1f);
        Assert.DoesNotContain(oldRooftop, Engine.scene);
        // The new world begins with a rooftop at z = 4.
        Assert.Contains(Named("Rooftop"), r => r.transform.position.z == 4);
        Game.Run("wait 1");
        Assert.True(Hero.position.z > start.z + 3);
    }

    [Fact]
    public void TheRunningSoundIsMutedInTheAirAndNotOnARooftop()
    {
        Play(1);
        Game.Run("wait 0.5");
        var sound = Game.hero.GetComponent<AudioSource>();
        Assert.False(sound.mute);
        Drag(100, 100, 100, 300);
        // The upward drag makes the hero jump, and in the air the sound is muted.
        Assert.True(sound.mute);
    }

    [Fact]
    public void TestLogsAndMenuGoesBackToTheLaunchSceneForANewSession()
    {
        Launch();
        var log = new StringWriter();
        var console = Console.Out;
        // Debug.Log writes to the console, so swapping Console.Out captures it.
        Console.SetOut(log);
        Game.Run("click Test");
        Console.SetOut(console);
        Assert.Contains("Test", log.ToString().Split('\n').Select(line => line.Trim()));
        Game.Run("key Jump");
        RunToDeath();
        Game.Run("click Menu");
        Assert.Equal(0, Engine.sceneIndex);
        Game.Run("wait 0.02");
        // Launch made this the first session, so the trip back through the menu counts 2.
        Assert.Equal("2", File.ReadAllLines(DataFile)[1]);
    }

    [Fact]
    public void DragsStepTheHeroALaneAPerLengthUpToItsBorderAndUpJumpsOnlyFromARooftop()
    {
        Play(1);
        // A leftward drag of 150 steps one lane to x = -2.7. The longer rightward drag ends at
        // 2.7, the right border.
        Drag(300, 100, 150, 100);
        Assert.Equal(-2.7f, Hero.position.x, 3);
        Drag(100, 100, 450, 100);
        Assert.Equal(2.7f, Hero.position.x, 3);
        Play(1);
        Game.Run("wait 0.2");
        var body = Game.hero.GetComponent<Rigidbody>();
        Drag(100, 100, 100, 250);
        // jumpSpeed 5 less a few frames of gravity, at 9.81/60 per frame.
        Assert.InRange(body.velocity.y, 4, 5);
        Game.Run("wait 0.3");
        Drag(100, 100, 100, 250);
        // A second upward drag in the air gives no new jump.
        Assert.True(body.velocity.y < 3);
        // The side of a rooftop is no running surface.
        var rooftop = Named("Rooftop").Single(r => r.transform.position.z == 4).transform;
        // The rooftop box reaches 0.75 from its centre in x and the hero's 0.5. At x + 1.2 the
        // hero overlaps the side by 0.05, below the top at y = 10, so it is pushed out sideways
        // and not up.
        Hero.position = new Vector3(rooftop.position.x + 1.2f, 7, rooftop.position.z);
        body.velocity = new Vector3(0, 0, 0);
        Game.Run("wait 0.02");
        Drag(100, 100, 100, 250);
        Assert.True(body.velocity.y < 0);
    }

    [Fact]
    public void SwipesGiveTheHeroItsSidewaysAndStraightJumps()
    {
        foreach (var (toX, toY, sideways) in new[] { (300, 100, 2.7f), (100, 300, 0f) })
        {
            Play(2);
            Drag(100, 100, toX, toY);
            var velocity = Game.hero.GetComponent<Rigidbody>().velocity;
            // In scene 2, a rightward swipe gives a lane's sideways speed with the jump, and an
            // upward swipe a straight jump.
            Assert.Equal((sideways, 5f), (velocity.x, velocity.y));
        }
    }

    [Fact]
    public void AShortPressOnRetrysObjectLoadsItsSceneAndALongSwipeDoesNot()
    {
        foreach (var (toX, loads) in new[] { (110, true), (400, false) })
        {
            Engine.Load(1);
            var retryArea = new GameObject("RetryArea");
            retryArea.AddComponent<SwipeManager>();
            retryArea.AddComponent<retry>().nextScene = 0;
            // Out and back: what counts is how far the press ever got from where it began.
            Game.Run("press 100 100");
            Game.Run("move " + toX + " 100");
            Game.Run("move 100 100");
            Game.Run("release");
            // A 10-long excursion loads scene 0 at the end of the release frame; a 300-long one
            // leaves scene 1 loaded.
            Assert.Equal(loads ? 0 : 1, Engine.sceneIndex);
        }
    }

    [Fact]
    public void EachRetryAppendsTheEndedRunToThePlayersLogOnTheServer()
    {
        Launch();
        var playerId = File.ReadAllLines(DataFile)[0];
        Game.Run("key Jump");
        var server = new WebClient { Credentials = new NetworkCredential("<FTP_USERNAME>", "<FTP_PASSWORD>") };
        var rows = new List<string>();
        var lines = new List<string>();
        for (int run = 0; run < 2; run++)
        {
            RunToDeath();
            // The row each run should add: player id, session 1 and the final score.
            rows.Add(playerId + "; 1; " + Game.scoreManager.scoreBoard1.text);
            Game.Run("click Retry");
            // The log is sent beside the game; a run is seconds long, so it is there before the next.
            for (var waited = Stopwatch.StartNew(); lines.LastOrDefault() != rows[run] && waited.Elapsed.TotalSeconds < 10; Thread.Sleep(50))
            {
                try
                {
                    // The player's log is the file named after the id under RUNLOG_FTP_ADDRESS. A
                    // failed download is retried every 50 ms until the expected row arrives or 10
                    // s pass.
                    lines = server.DownloadString(Environment.GetEnvironmentVariable("RUNLOG_FTP_ADDRESS") + playerId + ".csv")
                        .Split('\n').Select(line => line.Trim()).Where(line => line != "").ToList();
                }
                catch (WebException)
                {
                }
            }
        }
        Assert.Equal("pID; gameSession; Score", lines[0]);
        Assert.Single(lines, line => line.StartsWith("pID"));
        // The header appears once, and the last two lines are this test's two runs.
        Assert.Equal(rows, lines.Skip(lines.Count - 2));
    }

    [Fact]
    public void WithAServerThatIsSilentOrGoneTheGameGoesOnAndTheRunLogReportsTheError()
    {
        // A server that takes the connection and never answers, then goes.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // The game runs as its own process with its own address and data folder, so the listener
        // can play the server and the data folder gives a first launch.
        var start = new ProcessStartInfo("dotnet", typeof(Game).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["RUNLOG_FTP_ADDRESS"] = "ftp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        start.Environment["PERSISTENT_DATA_PATH"] = Directory.CreateTempSubdirectory("rooftops-tests").FullName;
        using var game = Process.Start(start);
        // 3 frames to launch, Jump, 60 s to die, then a retry and one more second of running.
        game.StandardInput.Write("wait 0.05\nkey Jump\nwait 60\nclick Retry\nwait 1\n");
        game.StandardInput.Flush();
        var output = new List<string>();
        void ReadUntil(string text)
        {
            while (output.LastOrDefault()?.Contains(text) != true)
            {
                var line = game.StandardOutput.ReadLineAsync();
                Assert.True(line.Wait(TimeSpan.FromSeconds(20)) && line.Result != null, string.Join("\n", output));
                output.Add(line.Result);
            }
        }
        // This is the status after the final wait: z = 0.5 + 4 per second × 1 s ≈ 4.5, so the game
        // runs on while the server stays silent.
        ReadUntil("canvases=game hero=0.00,10.50,4.");
        // Stopping the listener drops the connection. The game must then print the WebException
        // and keep answering.
        listener.Stop();
        ReadUntil("System.Net.WebException");
        // Closing input makes ReadLine give null, which ends Main's loop and the process.
        game.StandardInput.Close();
        game.WaitForExit();
    }
}

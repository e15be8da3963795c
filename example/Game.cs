// Plays the host's part that Unity plays for the scripts, and no more: builds the scenes they expect
// out of their real classes and the engine stand-in, runs the frame loop at 60 frames a second on
// typed commands, and prints what a player would see. The boxes stand in for the game's art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// One frame of simulated time. Run turns a "wait" into a count of these, so "wait 1" gives
    /// Math.Round(1 / (1/60f)) = 60 frames.
    /// </summary>
    public const float FrameTime = 1f / 60;

    /// <summary>
    /// The order matters: BuildGameScene hands the six boxes to WorldGen by index, 0 to roadDeadEnd
    /// through 5 to sideWalk. Status and the tests count clones under these same names.
    /// </summary>
    public static readonly string[] TileNames = { "DeadEnd", "Corner", "Straight", "TPoint", "Crossing", "Sidewalk" };

    /// <summary>
    /// These are set by the scene builders and read by Status and the tests. BuildLaunchScene
    /// clears hero and the canvases but leaves scoreManager and scoreBoard as they were. Status
    /// reads those two only while hero is set.
    /// </summary>
    public static GameObject hero;
    public static Canvas startCanvas, gameCanvas, retryCanvas;
    public static ScoreManager scoreManager;
    public static Text scoreBoard;

    /// <summary>
    /// Maps a button's name to the button and the canvas it counts as shown on. The map is cleared
    /// at each scene build, so a "click" can only reach buttons of the loaded scene. A name
    /// registered twice keeps the later button.
    /// </summary>
    private static readonly Dictionary<string, (Button button, Canvas canvas)> buttons = new Dictionary<string, (Button, Canvas)>();

    /// <summary>
    /// Loads scene 0 without running a frame, prints its status, then runs one command per input
    /// line until input ends. A failing command, for example "wait" without a number
    /// (IndexOutOfRangeException) or "wait x" (FormatException), prints "error=" with the
    /// exception's type name and the status, and the loop goes on.
    /// </summary>
    public static void Main()
    {
        // This must come before Engine.Load, which calls the builder stored under the index.
        RegisterScenes();
        Engine.Load(0);
        Console.WriteLine(Status());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                Console.WriteLine(Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error=" + e.GetType().Name + " " + Status());
            }
        }
    }

    /// <summary>
    /// Public so that a host without Main, such as the tests, can fill Engine.scenes too.
    /// </summary>
    public static void RegisterScenes()
    {
        Engine.scenes[0] = BuildLaunchScene;
        Engine.scenes[1] = () => BuildGameScene(false);
        Engine.scenes[2] = () => BuildGameScene(true);
    }

    /// <summary>
    /// Carries out one typed command and answers with the status line.
    /// </summary>
    public static string Run(string command)
    {
        // Empty entries are dropped, so extra spaces do no harm. A blank line gives no words, so
        // FirstOrDefault is null and the default case answers.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                // For example, "wait 0.02" gives Math.Round(1.2) = 1 frame. "wait 0.005" and any
                // negative time give 0 frames, so no frame runs at all.
                for (int frames = (int)Math.Round(Number(words[1]) / FrameTime); frames > 0; frames--)
                {
                    Engine.Frame(FrameTime);
                }
                break;
            // Input.SetMouse only stores the next state; it takes hold at the next Engine.Frame.
            // That is why each of these commands runs exactly one frame. "press" and "move" both
            // hold the button, so a press followed by moves reads as one drag.
            case "press":
            case "move":
                Input.SetMouse(new Vector3(Number(words[1]), Number(words[2]), 0), true);
                Engine.Frame(FrameTime);
                break;
            case "release":
                // The mouse stays where the last press or move left it; only the button is let go.
                Input.SetMouse(Input.mousePosition, false);
                Engine.Frame(FrameTime);
                break;
            case "key":
                // The button counts as down only in the frame run here.
                Input.PressButton(words[1]);
                Engine.Frame(FrameTime);
                break;
            case "click":
                // A name unknown in this scene, or one whose canvas is disabled, is refused
                // without running a frame.
                if (!buttons.TryGetValue(words[1], out var shown) || !shown.canvas.enabled)
                {
                    return "not-clicked=" + words[1] + " " + Status();
                }
                // The listeners run outside any frame. A scene load they ask for happens at the
                // end of the frame that follows.
                shown.button.onClick.Invoke();
                Engine.Frame(FrameTime);
                break;
            default:
                // Unknown commands run no frame.
                return "unknown-command=" + words.FirstOrDefault() + " " + Status();
        }
        return Status();
    }

    /// <summary>
    /// Enabled canvases are listed in the fixed order start, game, retry, or as "none". Numbers use
    /// the invariant culture with two decimals, so the line reads the same on any machine.
    /// </summary>
    public static string Status()
    {
        var canvases = new[] { ("start", startCanvas), ("game", gameCanvas), ("retry", retryCanvas) }
            .Where(c => c.Item2 != null && c.Item2.enabled).Select(c => c.Item1);
        var status = "scene=" + Engine.sceneIndex + " canvases=" + string.Join(",", canvases.DefaultIfEmpty("none"));
        // The launch scene has no hero, so only the scene and canvases are shown.
        if (hero == null)
        {
            return status;
        }
        var p = hero.transform.position;
        return status + string.Format(CultureInfo.InvariantCulture,
            " hero={0:F2},{1:F2},{2:F2} score1={3} score2={4} highscore={5} board={6} rooftops={7} tiles={8} towers={9} muted={10}",
            p.x, p.y, p.z, scoreManager.scoreBoard1.text, scoreManager.scoreBoard2.text, scoreManager.highScoreBoard.text,
            scoreBoard.text, Count("Rooftop"), TileNames.Sum(Count), Count("Tower"), hero.GetComponent<AudioSource>().mute);
    }

    /// <summary>
    /// Instantiate names copies with a "(Clone)" suffix, and Box keeps the prefabs themselves out
    /// of Engine.scene, so only laid-out pieces are counted.
    /// </summary>
    private static int Count(string prefab)
    {
        return Engine.scene.Count(o => o.name == prefab + "(Clone)");
    }

    private static float Number(string word)
    {
        // The invariant culture means "0.5" parses whatever the machine's locale is.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The tests expect an even player id to load scene 1 and an odd one scene 2.
    /// </summary>
    private static void BuildLaunchScene()
    {
        hero = null;
        startCanvas = gameCanvas = retryCanvas = null;
        buttons.Clear();
        var selector = new GameObject("SceneSelector").AddComponent<SceneSelector>();
        selector.evenScene = 1;
        selector.oddScene = 2;
    }

    /// <summary>
    /// Scenes 1 and 2 are alike but for the hero's steering: steps in 1, swipes in 2.
    /// </summary>
    private static void BuildGameScene(bool swipes)
    {
        buttons.Clear();
        // A rooftop spans z ± its localScale.y, as WorldGen and move read it, and stands 10 high
        // on the street; its box is turned so that its local y runs along z.
        var rooftop = Box("Rooftop", new Vector3(0, 5, 0), new Vector3(1.5f, 2, 10), true);
        rooftop.transform.Rotate(new Vector3(90, 0, 0), Space.World);
        rooftop.tag = "notDeadly";
        // A tower's height is 10 times its localScale.z, which BackGroundManager sets.
        var tower = Box("Tower", new Vector3(0, 0, 0), new Vector3(2.7f, 2.7f, 20), true);
        tower.transform.Rotate(new Vector3(90, 0, 0), Space.World);
        // The tiles are 0.2 high and centred at y = -0.1, so the street surface lies at y = 0.
        var tiles = TileNames.Select(name => Box(name, new Vector3(0, -0.1f, 0), new Vector3(2.7f, 0.2f, 2.7f), true)).ToArray();

        // The hero is not a prefab, so it stays in the scene. Its 1-high box centred at y = 10.5
        // rests with its bottom at y = 10, the top of the turned 10-long rooftop box centred at y
        // = 5. At z = 0.5 it stands on the first rooftop.
        hero = Box("Hero", new Vector3(0, 10.5f, 0.5f), new Vector3(1, 1, 1), false);
        // The Rigidbody gives the hero gravity and contacts in each frame's physics step.
        hero.AddComponent<Rigidbody>();
        var movement = hero.AddComponent<move>();
        movement.activeAtStart = false;
        movement.jumpSpeed = 5;
        // 2.7 is the tile width and the lane spacing; the tests expect x to be -2.7, 0 or 2.7. The
        // borders allow one lane on each side of the middle.
        movement.sideIncrement = 2.7f;
        movement.leftBorder = -1;
        movement.rightBorder = 1;
        // The tests read these speeds back from the component. They expect slowSpeed until 5 s, a
        // midway value at 10 s and 22.5 s, and fastSpeed after 30 s of play.
        movement.slowSpeed = 4;
        movement.mediumSpeed = 6;
        movement.fastSpeed = 8;
        movement.endSlowSpeedTime = 5;
        movement.mediumSpeedTime = 15;
        movement.beginFastSpeedTime = 30;
        if (swipes)
        {
            hero.AddComponent<SwipeManager>();
        }
        else
        {
            hero.AddComponent<SwipishManager>();
        }
        var world = hero.AddComponent<WorldGen>();
        // A fixed seed makes each load of the scene lay out the same rooftops, which one test
        // relies on.
        world.rngSeed = 7;
        // The tests expect the last rooftop at least 40 ahead of the hero and the first no more
        // than 10 behind it.
        world.minGenAdvance = 40;
        world.maxGenLag = 10;
        world.runBuilding = rooftop;
        world.sideBuilding = tower;
        world.roadDeadEnd = tiles[0];
        world.roadCorner = tiles[1];
        world.roadOpposites = tiles[2];
        world.roadTpoint = tiles[3];
        world.roadCrossing = tiles[4];
        world.sideWalk = tiles[5];
        hero.AddComponent<ScoreKeeper>().isHero = true;
        var sound = hero.AddComponent<HeroSoundManager>();
        sound.movementManager = movement;
        // This is the hero's only AudioSource, so Status reads its mute flag through GetComponent.
        sound.runningSoundSource = hero.AddComponent<AudioSource>();

        var stateManager = new GameObject("StateManager");
        hero.AddComponent<ReportDeath>().stateManager = stateManager;
        // Behaviour.enabled starts true, so all three canvases begin shown. Which ones stay shown
        // is left to the scripts once their Start has run.
        startCanvas = new GameObject("StartCanvas").AddComponent<Canvas>();
        gameCanvas = new GameObject("GameCanvas").AddComponent<Canvas>();
        retryCanvas = new GameObject("RetryCanvas").AddComponent<Canvas>();
        scoreManager = stateManager.AddComponent<ScoreManager>();
        scoreManager.scoreBoard1 = new GameObject("Score1").AddComponent<Text>();
        scoreManager.scoreBoard2 = new GameObject("Score2").AddComponent<Text>();
        scoreManager.highScoreBoard = new GameObject("HighScore").AddComponent<Text>();
        scoreManager.hero = hero;
        scoreManager.highScorePlane = new GameObject("HighScorePlane");
        scoreBoard = new GameObject("ScoreBoard").AddComponent<Text>();
        scoreBoard.gameObject.AddComponent<ScoreKeeper>().isScoreBoard = true;
        var states = stateManager.AddComponent<Statemanagement>();
        states.hero = hero;
        states.world = world;
        states.movementManager = movement;
        states.scoreManager = scoreManager;
        states.startCanvas = startCanvas;
        states.gameCanvas = gameCanvas;
        states.retryCanvas = retryCanvas;

        // Registered with the start canvas, so "click Play" is refused once that canvas is hidden.
        var play = Button("Play", startCanvas).gameObject.AddComponent<ClickToReportPlay>();
        play.stateManager = stateManager;
        play.button = play.GetComponent<Button>();
        Button("Test", startCanvas).gameObject.AddComponent<testButton>();
        // As the scene's inspector wires it.
        Button("Retry", retryCanvas).onClick.AddListener(states.ReportReset);
        // Goes back to the launch scene, build index 0.
        var menu = Button("Menu", retryCanvas).gameObject.AddComponent<OnClickGoToScene>();
        menu.button = menu.GetComponent<Button>();
        menu.nextScene = 0;
    }

    /// <summary>
    /// Every piece is a box collider whose size is the given one; its localScale stays 1. The
    /// GameObject constructor adds the object to Engine.scene, so a prefab is taken out again at
    /// once. A prefab therefore gets no Start, Update or physics, while its Instantiate copies do
    /// enter the scene.
    /// </summary>
    private static GameObject Box(string name, Vector3 position, Vector3 size, bool prefab)
    {
        var box = new GameObject(name);
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = size;
        if (prefab)
        {
            Engine.scene.Remove(box);
        }
        return box;
    }

    /// <summary>
    /// The canvas is only recorded for "click" to check. The button is not placed under it.
    /// </summary>
    private static Button Button(string name, Canvas canvas)
    {
        var button = new GameObject(name).AddComponent<Button>();
        buttons[name] = (button, canvas);
        return button;
    }
}

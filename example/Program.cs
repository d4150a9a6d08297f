// The start: does Unity's part for the laser minigame scene and plays one whole minigame of three players.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// All state is static: Build creates the scene objects and fills these fields, and each Step then
/// advances one frame and reacts to what changed.
/// </summary>
public static class Program
{
    private const string IntroEvents = "Init EnableArc:0 EnableArc:1 SwitchAnimationPolyPeerGameMaster:1 EnableEdgeLasers DisableArcs EndAnimation";
    private static readonly string[] Names = { "Alice", "Bob", "Carol" };
    // The rounds in which each player fails to jump over a laser.
    private static readonly string[] Falls = { "12345", "35", "3" };
    private static LaserMinigame minigame;
    private static LaserHitted[] bodies;
    private static Text[][] rows;
    private static Text countdownText;
    private static GameObject map;
    private static GameObject[] watched;
    private static HashSet<GameObject> lasers;
    private static string[] status;
    private static string animatorState;
    /// <summary>
    /// started lets StartGame run once per Build. vulnerable holds LaserMinigame.vulnerable as of
    /// the previous Step, so round starts and ends can be spotted.
    /// </summary>
    private static bool started, vulnerable;

    /// <summary>
    /// Stops on reaching the lobby or at 300 s of game time, then runs 80 more frames (4 s) so that
    /// objects created on the switch get their Start before results print.
    /// </summary>
    public static void Main() {
        Build(false);
        while (SceneManager.GetActiveScene().name != SCENES.LOBBY_RUNNING && Time.time < 300) {
            Step();
        }
        for (int i = 0; i < 80; i++) {
            Step();
        }
        Console.WriteLine("Leaderboard: " + string.Join(", ", LobbyLeaderboard.instance.entries["LaserJumping"]));
        foreach (Achievement achievement in Object.FindObjectsOfType<Achievement>()) {
            Console.WriteLine($"{achievement.gameObject.name}'s achievements: {string.Join(", ", achievement.unlocked)}");
        }
    }

    public static void Build(bool skipAnimation) {
        SceneManager.LoadScene("LaserJumping");
        // The stubbed isServer reads this flag, so every NetworkBehaviour acts as the server:
        // lasers are destroyed on arrival and hits count.
        NetworkServer.active = true;
        new GameObject("Lobby").AddComponent<LobbyLeaderboard>().gameObject.AddComponent<NetworkIdentity>();
        // Not kept, so loading the lobby destroys it, and its OnDestroy then destroys every active
        // object tagged with PlayersReadyForMinigameStart.TagToDeleteAfterDestroyStatic.
        new GameObject("Scene").AddComponent<PlayersReadyForMinigameStart>();
        // A prefab: only its copies enter the scene, and each copy keeps the Laser tag and a
        // Collider that Step passes to OnTriggerEnter.
        GameObject laser = new GameObject("Laser", true) { tag = "Laser" };
        laser.AddComponent<Laser>();
        laser.AddComponent<Collider>();
        watched = Hidden("HorizontalArc", "VerticalArc", "HorizontalLaser", "VerticalLaser");
        GameObject mainCamera = new GameObject("MainCamera") { tag = "MainCamera" };
        GameObject gameMaster = new GameObject("PolypeerGameMaster");
        gameMaster.AddComponent<Animator>();
        countdownText = new GameObject("Countdown").AddComponent<Text>();
        map = new GameObject("Map");
        // Each file in Assets/LaserSequences beside the program becomes one TextAsset. The
        // Animator added to map here is the one Step watches.
        minigame = Set(new GameObject("LaserMinigame").AddComponent<LaserMinigame>(),
            "Files", Directory.GetFiles(AppContext.BaseDirectory + "Assets/LaserSequences").Select(f => new TextAsset(File.ReadAllText(f))).ToArray(),
            "LaserPrefab", laser, "LaserRendererPrefabs", new[] { new GameObject("Beam", true), new GameObject("Wave", true) },
            "HorizontalLaserArcs", watched.Take(1).ToArray(), "VerticalLaserArcs", watched.Skip(1).Take(1).ToArray(),
            "HorizontalLaser", watched[2], "VerticalLaser", watched[3], "skipAnimation", skipAnimation,
            "startAnimatiorComponent", map.AddComponent<Animator>(), "MainCamera", mainCamera,
            "IntroMusic", Music(), "BackgroundMusic", Music(),
            "countdown", Set(countdownText.gameObject.AddComponent<DigitalTimerCountdown>(), "text", countdownText));
        LaserMinigameMapAnimation mapAnimation = map.AddComponent<LaserMinigameMapAnimation>();
        mapAnimation.Arcs = watched.Take(2).ToArray();
        mapAnimation.EdgeLaser = Hidden("EdgeLaser", "EdgeLaser");
        mapAnimation.MainCamera = mainCamera;
        mapAnimation.AnimationCamera = new GameObject("AnimationCamera") { tag = "MainCamera" };
        mapAnimation.PolypeerGameMaster = gameMaster;
        mapAnimation.LaserMinigameGameObject = minigame.gameObject;
        rows = new Text[Names.Length][];
        bodies = new LaserHitted[Names.Length];
        LaserMinigameLeaderboardRow[] rowComponents = new LaserMinigameLeaderboardRow[Names.Length];
        for (int i = 0; i < Names.Length; i++) {
            GameObject row = new GameObject("Row");
            rows[i] = new[] { row.AddComponent<Text>(), row.AddComponent<Text>(), row.AddComponent<Text>() };
            rowComponents[i] = Set(row.AddComponent<LaserMinigameLeaderboardRow>(), "placement", rows[i][0], "playerName", rows[i][1], "time", rows[i][2]);
            // A player and their body share a connection numbered from 1 (Alice 1, Bob 2, Carol
            // 3), the id that leaderboard placements carry.
            NetworkConnectionToClient connection = new NetworkConnectionToClient { connectionId = i + 1 };
            GameObject player = new GameObject(Names[i]);
            player.AddComponent<NetworkIdentity>().connectionToClient = connection;
            player.AddComponent<LobbyClient>();
            player.AddComponent<Achievement>();
            GameObject body = new GameObject(Names[i]) { tag = "LaserJumpingPlayer" };
            body.AddComponent<NetworkIdentity>().connectionToClient = connection;
            // Alice is at x -3.5 and z -47, Bob at -0.5 and -49.5, Carol at 2.5 and -52. So a
            // laser's x lines up with at most one body, and so does its z.
            body.transform.position = new Vector3(3 * i - 3.5f, 0.8f, -47 - 2.5f * i);
            bodies[i] = body.AddComponent<LaserHitted>();
            Object.DontDestroyOnLoad(player);
            Object.DontDestroyOnLoad(body);
        }
        Set(new GameObject("UI").AddComponent<LaserJumpingUIHandler>(), "UI", Hidden("EndScreen")[0], "rows", rowComponents);
        status = Status();
        lasers = new HashSet<GameObject>();
        animatorState = null;
        started = vulnerable = false;
    }

    // One frame of 50 ms, with what Unity's scene, animator and physics do in it; prints what changed.
    public static void Step() {
        Engine.Frame(0.05f);
        // The countdown's Text stays null until DigitalTimerCountdown first writes it; that frame
        // starts the minigame.
        if (countdownText.text != null && !started) {
            started = true;
            minigame.StartGame();
        }
        string state = map.GetComponent<Animator>().state;
        // Acts once per state change: the intro start state replays IntroEvents on the map, and
        // any other new state plays the end cut scene and switches to the lobby.
        if (state != animatorState) {
            animatorState = state;
            bool intro = state == "LaserMinigameMapAnimationStart";
            foreach (string[] call in (intro ? IntroEvents : "PlayEndCutScene SwitchSceneToLobby").Split(' ').Select(e => e.Split(':'))) {
                // Every component on the map that has a method of that name receives the message;
                // a null argument invokes the method with no parameters.
                map.SendMessage(call[0], call.Length > 1 ? int.Parse(call[1]) : null);
            }
            if (!intro) {
                Print(SceneManager.GetActiveScene().name + " loaded");
                new GameObject("Lobby").AddComponent<LobbyOnReturnCodeExecution>();
            }
        }
        foreach (GameObject laser in GameObject.FindGameObjectsWithTag("Laser")) {
            if (lasers.Add(laser)) {
                Print("laser at " + laser.transform.position);
            }
            for (int i = 0; i < bodies.Length; i++) {
                Vector3 a = laser.transform.position, b = bodies[i].transform.position;
                // A beam spans the map along one axis, so it meets a body where their other coordinate agrees.
                bool touches = Math.Abs(a.x - b.x) < 0.2f || Math.Abs(a.z - b.z) < 0.2f;
                // The round number's digits are looked up in Falls: Alice is hit in every round,
                // Bob in rounds 3 and 5, and Carol only in round 3.
                if (touches && Falls[i].Contains(minigame.currentNumberOfPlayedSequence.ToString())) {
                    // LaserHitted counts this only while vulnerable, so touches between rounds do
                    // nothing.
                    bodies[i].gameObject.SendMessage("OnTriggerEnter", laser.GetComponent<Collider>());
                }
            }
        }
        if (LaserMinigame.vulnerable != vulnerable) {
            vulnerable = LaserMinigame.vulnerable;
            LaserMinigame.LaserMinigameSquence sequence = minigame.LaserMinigameSquences[minigame.selectedSequence];
            // An end is put down to every player being hit only if all bodies are hit at that
            // moment; otherwise it is put down to the countdown.
            string ended = "ends: " + (bodies.All(b => b.hitted_sync) ? "every player hit" : "countdown");
            Print($"round {minigame.currentNumberOfPlayedSequence} " + (vulnerable ? $"starts: {sequence.name}, difficulty {sequence.difficulty}" : ended));
        }
        string[] now = Status();
        foreach (string change in now.Where((s, i) => s != status[i])) {
            Print(change);
        }
        status = now;
    }

    /// <summary>
    /// Four watched objects on or off, three bodies hit or in, then three end screen rows; a row's
    /// null texts join as empty.
    /// </summary>
    private static string[] Status() {
        return watched.Select(o => o.name + (o.activeSelf ? " on" : " off")).Concat(bodies.Select(b => b.gameObject.name + (b.hitted_sync ? " hit" : " in")))
            .Concat(rows.Select(row => "end screen: " + string.Join("  ", row.Select(t => t.text)))).ToArray();
    }

    private static void Print(string text) {
        // The time is right-aligned in seven characters with two decimals, then two spaces, as in
        // "  12.30  Alice hit"; the tests' At pattern relies on this layout.
        Console.WriteLine($"{Time.time,7:0.00}  {text}");
    }

    /// <summary>
    /// In the scene but inactive: tag searches and FindObjectsOfType skip these objects, so their
    /// behaviours get no Awake, Start or Update until they are switched on.
    /// </summary>
    private static GameObject[] Hidden(params string[] names) {
        GameObject[] objects = names.Select(name => new GameObject(name)).ToArray();
        foreach (GameObject obj in objects) {
            obj.SetActive(false);
        }
        return objects;
    }

    private static CustomAudioSource Music() {
        GameObject obj = new GameObject("Music");
        return Set(obj.AddComponent<CustomAudioSource>(), "source", obj.AddComponent<AudioSource>());
    }

    /// <summary>
    /// Takes name and value pairs. Each name must be an instance field that GetField can find on T,
    /// or GetField gives null and SetValue throws.
    /// </summary>
    private static T Set<T>(T target, params object[] fieldsAndValues) {
        for (int i = 0; i < fieldsAndValues.Length; i += 2) {
            typeof(T).GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fieldsAndValues[i + 1]);
        }
        return target;
    }
}

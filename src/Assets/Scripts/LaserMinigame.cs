/*
 * Runs a multi-round laser-dodging minigame over Mirror networking. Awake parses each JSON text
 * asset into a LaserMinigameSquence. The server picks the sequence for each round by difficulty
 * and spawns its moving lasers as networked objects. Each instance runs the countdown, the map
 * divider lasers and the end-of-round logic in Update, using the synced round values. A round ends
 * when the countdown expires or every LaserHitted player is hit; LaserSequenceEnded then clears
 * the lasers and either starts the next round through InitLasers or, after the last round, writes
 * the leaderboard and plays the end screen.
 */
using Mirror;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


public class LaserMinigame : NetworkBehaviour
{


    [SyncVar]
    private int readyUpCount=0;

    [Header("Laser Sequences")]
    [SerializeField]
    private TextAsset[] Files;
    public LaserMinigameSquence[] LaserMinigameSquences { get; private set; }
    [SyncVar]
    public int selectedSequence=-1;


    [SerializeField]
    public int totalNumberOfSequences { get; private set; } = 5;
    [SyncVar]
    public int currentNumberOfPlayedSequence = 0;

    [Header("Laser Prefabs")]
    [SerializeField]
    private GameObject LaserPrefab;
    private GameObject LaserParentObject;
    /// <summary>
    /// Static copy of LaserRendererPrefabs, filled in Awake, so GetLaserRendererTypeByIndex works
    /// only after an instance has woken.
    /// </summary>
    private static GameObject[] LaserRendererPrefabsStatic;
    [SerializeField]
    private GameObject[] LaserRendererPrefabs;
    [SerializeField]
    private GameObject HorizontalLaser;
    [SerializeField]
    private GameObject VerticalLaser;
    [SerializeField]
    private GameObject[] HorizontalLaserArcs;
    [SerializeField]
    private GameObject[] VerticalLaserArcs;
    /// <summary>
    /// Static initialisers run in textual order. Y must stay above the corner vectors, and the
    /// corners above PossibleLaserMovingDirections, or they would read default zeros.
    /// </summary>
    private static float Y=0.8f;
    private const string VECTOR_STRING_LEFT_TOP = "LEFT_TOP";
    private const string VECTOR_STRING_LEFT_BOTTOM = "LEFT_BOTTOM";
    private const string VECTOR_STRING_RIGHT_TOP = "RIGHT_TOP";
    private const string VECTOR_STRING_RIGHT_BOTTOM = "RIGHT_BOTTOM";
    /// <summary>
    /// Arena corners at height Y: TOP is the z = -44.543 edge and BOTTOM the z = -54.903 edge.
    /// </summary>
    public static Vector3 LEFT_TOP = new Vector3(-8.582f, Y, -44.543f);
    public static Vector3 LEFT_BOTTOM = new Vector3(-8.582f, Y, -54.903f);
    public static Vector3 RIGHT_TOP = new Vector3(8.429f, Y, -44.543f);
    public static Vector3 RIGHT_BOTTOM = new Vector3(8.429f, Y, -54.903f);
    /// <summary>
    /// Each entry holds the start corner, the end corner and the start's other neighbouring corner.
    /// Only edge-adjacent pairs appear, so a diagonal such as LEFT_TOP to RIGHT_BOTTOM has no
    /// entry.
    /// </summary>
    private readonly static Tuple<Vector3, Vector3, Vector3>[] PossibleLaserMovingDirections = new Tuple<Vector3, Vector3, Vector3>[]
    {

        new Tuple<Vector3,Vector3,Vector3>(LEFT_TOP,LEFT_BOTTOM,RIGHT_TOP),
        new Tuple<Vector3,Vector3,Vector3>(LEFT_BOTTOM,LEFT_TOP,RIGHT_BOTTOM),
        new Tuple<Vector3,Vector3,Vector3>(LEFT_TOP,RIGHT_TOP,LEFT_BOTTOM),
        new Tuple<Vector3,Vector3,Vector3>(RIGHT_TOP,LEFT_TOP,RIGHT_BOTTOM),
        new Tuple<Vector3,Vector3,Vector3>(RIGHT_TOP,RIGHT_BOTTOM,LEFT_TOP),
        new Tuple<Vector3,Vector3,Vector3>(RIGHT_BOTTOM,RIGHT_TOP,LEFT_BOTTOM),
        new Tuple<Vector3,Vector3,Vector3>(LEFT_BOTTOM,RIGHT_BOTTOM,LEFT_TOP),
        new Tuple<Vector3,Vector3,Vector3>(RIGHT_BOTTOM,LEFT_BOTTOM,RIGHT_TOP)
    };

    [Header("Animation")]
    [SerializeField]
    private bool skipAnimation;
    [SerializeField]
    private Animator startAnimatiorComponent;
    [Header("Camera")]
    [SerializeField]
    private GameObject MainCamera;
    [Header("Music")]
    [SerializeField]
    private CustomAudioSource IntroMusic;
    [Header("Music")]
    [SerializeField]
    private CustomAudioSource BackgroundMusic;
    [Header("RequiredReferences")]
    [SerializeField]
    private DigitalTimerCountdown countdown;

    /// <summary>
    /// Handles of the coroutines started by InitLasers. LaserSequenceEnded stops them so that
    /// pending spawns and divider lasers don't appear after a round has ended.
    /// </summary>
    private List<Coroutine> coroutinesToEnd = new List<Coroutine>();


    /// <summary>
    /// True from InitLasers until LaserSequenceEnded, that is, while a round runs. It gates the
    /// all-players-hit check in Update.
    /// </summary>
    public static bool vulnerable { get; private set; }=false;
    [SyncVar]
    private bool syncVunerable=vulnerable;

    private void Awake() {
        PlayersReadyForMinigameStart.TagToDeleteAfterDestroyStatic = "LaserJumpingPlayer";
        LaserParentObject = new GameObject("LASERS");
        LaserRendererPrefabsStatic= LaserRendererPrefabs;
        LaserMinigameSquences = new LaserMinigameSquence[Files.Length];
        for (int i = 0; i < Files.Length; i++) {
            // Each JSON asset's keys must match the field names of LaserMinigameSquence for
            // JsonUtility to fill them.
            LaserMinigameSquences[i] = JsonUtility.FromJson<LaserMinigameSquence>(Files[i].text);
        }
    }
    private void Start() {

        vulnerable = false;
        if (isServer) {
            // Only the server chooses; clients get selectedSequence through its SyncVar. The first
            // round draws from sequences with difficulty 1 or below.
            selectedSequence = selectLaserSequence(c=>c.difficulty<=1);
            currentNumberOfPlayedSequence = 1;
        }
        // Shows the round length on the countdown 6 seconds after start, using whatever
        // selectedSequence holds at that moment.
        HelperFunction.Wait(6f, () => {
            countdown.setText(LaserMinigameSquences[selectedSequence].total_time);
        });
        
    }
    /// <summary>
    /// Collects the indices the filter accepts and returns one of them at random through
    /// HelperFunction.RandomArrayElement.
    /// </summary>
    private int selectLaserSequence(Func<LaserMinigameSquence,bool> filter) {
        List<int> pos=new List<int>();
        for (int i = 0; i < LaserMinigameSquences.Length;i++) {
            if (filter(LaserMinigameSquences[i])) {
                pos.Add(i);
            }
        }
        return HelperFunction.RandomArrayElement<int>(pos.ToArray());
    }
    /// <summary>
    /// Setting currentTime starts the countdown that Update decrements. Only the server spawns
    /// moving lasers. Divider lasers are scene objects switched on locally, so they run on each
    /// instance that calls this.
    /// </summary>
    public void InitLasers() {
        vulnerable = true;
        BackgroundMusic.Play();
        LaserMinigameSquence sequence=LaserMinigameSquences[selectedSequence];
        countdown.currentTime = sequence.total_time;
        if (isServer) {
            foreach (var _laserData in sequence.lasers) {
                coroutinesToEnd.Add(StartCoroutine(InstantiateLaser(_laserData)));
            }
        }

        if (sequence.map_divider_laser_horizontal > 0) {
            coroutinesToEnd.Add(StartCoroutine(InstantiateMapDividerLaser(HorizontalLaserArcs, HorizontalLaser, sequence.map_divider_laser_horizontal)));
        }
        if (sequence.map_divider_laser_vertical > 0) {
            coroutinesToEnd.Add(StartCoroutine(InstantiateMapDividerLaser(VerticalLaserArcs, VerticalLaser, sequence.map_divider_laser_vertical)));
        }
        
    }
    /// <summary>
    /// With skipAnimation, this switches straight to the main camera, shows the edge lasers and
    /// starts the round. Otherwise it only starts the intro animation and music, and the round
    /// begins when LaserMinigameMapAnimation.EndAnimation calls InitLasers.
    /// </summary>
    public void StartGame() {

        if (skipAnimation) {
            foreach (var c in GameObject.FindGameObjectsWithTag("MainCamera")) {
                c.SetActive(false);
            }
            MainCamera.SetActive(true);
            startAnimatiorComponent.gameObject.GetComponent<LaserMinigameMapAnimation>().EnableEdgeLasers();
            InitLasers();
            return;
        }
        startAnimatiorComponent.Play("LaserMinigameMapAnimationStart", 0);
        IntroMusic.Play();
    }

    /// <summary>
    /// Shows the warning arcs 2.5 seconds before the divider laser turns on, then hides them 0.4
    /// seconds later. Example: time 10 gives arcs at 7.5 s, the laser at 10 s and arcs off at 10.4
    /// s. The laser stays on until LaserSequenceEnded.
    /// </summary>
    IEnumerator InstantiateMapDividerLaser(GameObject[] arcs, GameObject laser, float time) {
        float pre = time - 2.5f;
        yield return new WaitForSeconds(pre);
        ToggleObjects(arcs,true);
        yield return new WaitForSeconds(time - pre);
        laser.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        ToggleObjects(arcs, false);
    }
    [Server]
    IEnumerator InstantiateLaser(Laser._LaserData laserData) {
        yield return new WaitForSeconds(laserData.spawn.time);
        GameObject laserObject = Instantiate(LaserPrefab);   
        Laser laser = laserObject.GetComponent<Laser>();
        laser.Init(laserData);
        laserObject.transform.rotation = laser.RotationQuaternion;
        NetworkServer.Spawn(laserObject);

    }
    
    private void ToggleObjects(GameObject[] objs,bool a) {
        foreach (var obj in objs) {
            obj.SetActive(a);
        }
    }

    private void Update() {
        // -1 marks a stopped countdown; any other value counts down by frame time.
        if (countdown.currentTime != -1) {
            countdown.currentTime -= Time.deltaTime;
        }
        // timeUp is cleared before the end coroutine starts, so one expiry ends the round once.
        if (countdown.timeUp) {
            countdown.timeUp = false;
            StartCoroutine(LaserSequenceEnded());
        }

        LaserHitted[] allplayers = FindObjectsOfType<LaserHitted>();
        // The check also passes when no LaserHitted objects exist. LaserSequenceEnded sets
        // vulnerable to false before its first yield, so the check cannot fire again on the next
        // frame. Setting the countdown to -1 keeps a later expiry from ending the round a second
        // time.
        if (allplayers.Where(a => a.hitted_sync).ToArray().Length == allplayers.Length && vulnerable) {
            countdown.currentTime = -1;
            countdown.timeUp = false;
            StartCoroutine(LaserSequenceEnded(true));
        }
    }
    [Server]
    private void CheckForAchievementSucceeded() {
        Debug.Log("Checking achievements");
        string achievement = "LaserJumpDifficulty5";
        // The achievement applies only to rounds whose sequence has difficulty exactly 5.
        if (LaserMinigameSquences[selectedSequence].difficulty != 5) {
            return;
        }
        LaserHitted[] succeededPlayers = FindObjectsOfType<LaserHitted>().Where(a => a.hitted_sync==false).ToArray();
        Debug.Log(succeededPlayers.Length.ToString()+" players succeeded difficulty 5");
        foreach(LaserHitted p in succeededPlayers) {
            // The connection id is captured instead of the object. When the return-code event
            // fires, the player's NetworkIdentity is looked up again, 3 seconds later.
            int conid = p.connectionToClient.connectionId;
            LobbyOnReturnCodeExecution.OnReturnCodeExecution += () => {
                HelperFunction.Wait(3F, () => {
                    if (!NetworkServer.active) {
                        Debug.Log("Inactive network server");
                        return;
                    
                    }
                    // If no identity matches, identity is null; the exception that follows is
                    // caught and logged.
                    NetworkIdentity identity=FindObjectsOfType<NetworkIdentity>().Where(a => a.connectionToClient?.connectionId == conid).FirstOrDefault();
                    try {
                        identity.gameObject.GetComponent<Achievement>().InitAchievementProcedure(achievement);
                    }catch(Exception e) {
                        Debug.LogError(e);
                        return;
                    }
                });

            };
        }
    }
    /// <summary>
    /// earlyEnded is true when every player was hit, and only that path fades the music out.
    /// </summary>
    private IEnumerator LaserSequenceEnded(bool earlyEnded=false) {
        vulnerable = false;

        if (earlyEnded) {
            BackgroundMusic.FadeOut();
        }
        foreach(var i in coroutinesToEnd) {
            StopCoroutine(i);
        }
        // The server destroys the networked lasers for all clients; a client removes only its
        // local copies.
        foreach (var i in GameObject.FindGameObjectsWithTag("Laser")) {
            if (isServer) {
                NetworkServer.Destroy(i);
            }
            else {
                Destroy(i);
            }

        }

        if (isServer) {
            CheckForAchievementSucceeded();
        }

        HorizontalLaser.SetActive(false);
        VerticalLaser.SetActive(false);
        // After the last round the sequence is not advanced. The server records placements, and
        // the end screen animation plays 6 seconds after the round ends.
        if (currentNumberOfPlayedSequence == totalNumberOfSequences) {
            yield return new WaitForSeconds(1f);
            if (isServer) {
                ApplyLeaderboardEntry();
            }

            Debug.Log("Minigame ended");
            yield return new WaitForSeconds(5f);
            BackgroundMusic.Stop();
            startAnimatiorComponent.Play("LaserMinigameAnimationEndScreen", 0);
            yield break;
        }
        
        yield return new WaitForSeconds(1f);
        if (isServer) {
            currentNumberOfPlayedSequence++;
            // With totalNumberOfSequences at 5: round 1 uses difficulty ≤1, rounds 2–4 use 2–4,
            // and round 5 uses ≥5.
            if (currentNumberOfPlayedSequence == totalNumberOfSequences) {
                selectedSequence=selectLaserSequence(c => c.difficulty >= 5);            
            }
            else {
                selectedSequence=selectLaserSequence(c => c.difficulty>1 && c.difficulty < 5);
            }
        }

        yield return new WaitForSeconds(5f);
        // Players are reset 5 seconds before the next round starts, 11 seconds after the previous
        // round ended.
        foreach (var item in FindObjectsOfType<LaserHitted>()) {
            item.Reset();
        }
        yield return new WaitForSeconds(5f);
        BackgroundMusic.Stop();
        InitLasers();
    }
    [Server]
    void ApplyLeaderboardEntry() {
        List<LobbyLeaderboard.PlayerPlacement> playerPlacements = new List<LobbyLeaderboard.PlayerPlacement>();
        List<LaserHitted> LaserHittedPlayer = FindObjectsOfType<LaserHitted>().ToList();
        LaserHittedPlayer.Sort((a, b) => a.timeSurvived > b.timeSurvived?-1:1);
        int i = 1;
        foreach(LaserHitted laserHitted in LaserHittedPlayer) {
            playerPlacements.Add(new LobbyLeaderboard.PlayerPlacement(i++,laserHitted.connectionToClient.connectionId));
        }
        LobbyLeaderboard.instance.AddLeaderboardEntry(SceneManager.GetActiveScene(), playerPlacements.ToArray());
    }


    /// <summary>
    /// Compares the vectors for both names with each entry's first two items. Example: "LEFT_TOP",
    /// "LEFT_BOTTOM" returns (LEFT_TOP, LEFT_BOTTOM, RIGHT_TOP). Unknown names or diagonal pairs
    /// log an error and return three zero vectors.
    /// </summary>
    public static Tuple<Vector3,Vector3,Vector3> GetTupleOfPossibleLaserMovingDirections(string v1,string v2) {
        foreach (var a in PossibleLaserMovingDirections) {
            if (a.Item1 == FindVectorByStringDirection(v1) && a.Item2 == FindVectorByStringDirection(v2)) {

                return a;
            }
        }
        Debug.LogError("Invalid Tuple vector" + v1 + " - " + v2);
        return new Tuple<Vector3, Vector3, Vector3>(Vector3.zero, Vector3.zero, Vector3.zero);
    }

    private static Vector3 FindVectorByStringDirection(string v1) {
        switch (v1) {
            case VECTOR_STRING_LEFT_TOP:
                return LEFT_TOP;
            case VECTOR_STRING_LEFT_BOTTOM:
                return LEFT_BOTTOM;
            case VECTOR_STRING_RIGHT_TOP:
                return RIGHT_TOP;
            case VECTOR_STRING_RIGHT_BOTTOM:
                return RIGHT_BOTTOM;
            default:
                // Vector3.zero matches no corner, so the calling lookup also fails and logs.
                Debug.LogError("Invalid Tuple vector " + v1);
                return Vector3.zero;
        }
    }

    /// <summary>
    /// Returns the prefab at a when 0 ≤ a &lt; Length; any other index logs an error and falls back
    /// to the first prefab.
    /// </summary>
    public static GameObject GetLaserRendererTypeByIndex(int a) {
        for (int i = 0; i < LaserRendererPrefabsStatic.Length; i++) {
            if (i == a) {
                return LaserRendererPrefabsStatic[a];
            }
        }
        Debug.LogError("LaserType index out of bounds " + a.ToString() + " max length " + LaserRendererPrefabsStatic.Length.ToString());
        return LaserRendererPrefabsStatic[0];
    }


    /// <summary>
    /// total_time is the round length in seconds given to the countdown. difficulty drives round
    /// selection. Each divider value is the second at which that divider turns on, where 0 or less
    /// means none.
    /// </summary>
    [System.Serializable]
    public class LaserMinigameSquence
    {
        public string name;
        public string creator;
        public string version;
        public float total_time;
        public int id;
        public int difficulty;
        public int map_divider_laser_horizontal;
        public int map_divider_laser_vertical;
        public Laser._LaserData[] lasers;
    }
}

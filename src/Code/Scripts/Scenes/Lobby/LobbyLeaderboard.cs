/*
 * A singleton that survives scene loads and stores the latest placements per scene name; a later
 * entry for the same scene replaces the earlier one. A placement pairs a rank with a connection
 * id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LobbyLeaderboard : MonoBehaviour
{
    public static LobbyLeaderboard instance;
    public readonly Dictionary<string, PlayerPlacement[]> entries = new Dictionary<string, PlayerPlacement[]>();

    private void Awake() {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void AddLeaderboardEntry(Scene scene, PlayerPlacement[] placements) {
        entries[scene.name] = placements;
    }

    public record PlayerPlacement(int placement, int connectionId);
}

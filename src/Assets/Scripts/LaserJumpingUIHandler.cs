/*
 * Shows or hides the end screen and fills its rows with every active player body, ranked by total
 * seconds survived, longest first. There must be at least as many rows as bodies.
 */
using System.Linq;
using UnityEngine;

public class LaserJumpingUIHandler : MonoBehaviour
{
    public static LaserJumpingUIHandler instance;
    [SerializeField]
    private GameObject UI;
    [SerializeField]
    private LaserMinigameLeaderboardRow[] rows;

    private void Awake() {
        instance = this;
    }

    public void forceRender(bool render) {
        UI.SetActive(render);
        LaserHitted[] players = FindObjectsOfType<LaserHitted>().OrderByDescending(a => a.timeSurvived).ToArray();
        for (int i = 0; i < players.Length; i++) {
            rows[i].setData((i + 1).ToString(), players[i].gameObject.name, players[i].timeSurvived);
        }
    }
}

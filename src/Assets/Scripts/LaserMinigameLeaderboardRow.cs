/*
 * Fills one leaderboard row's placement, upper-cased player name and formatted time.
 */
using UnityEngine;
using UnityEngine.UI;

public class LaserMinigameLeaderboardRow : MonoBehaviour
{
    [SerializeField]
    private Text placement;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text time;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The format string puts a literal colon between digit placeholders, so 65.5 shows as 00:65.50
    /// and 1234.5 as 12:34.50.
    /// </summary>
    public void setData(string _placement, string _name,float _time) {
        placement.text = _placement;
        playerName.text = _name.ToUpper();
        time.text = string.Format("{00:00:00.00}",_time);
    }

}

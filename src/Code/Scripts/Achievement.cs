/*
 * Records each player's unlocked achievement names; unlocking one twice keeps a single entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class Achievement : MonoBehaviour
{
    public readonly HashSet<string> unlocked = new HashSet<string>();

    public void InitAchievementProcedure(string achievement) {
        unlocked.Add(achievement);
    }
}

/*
 * Plays one whole minigame with Program.Main while the class initialises, keeping everything
 * printed. It then records the active scene and the count of remaining bodies before any test can
 * call Build again. Most tests match lines or timestamps in that output.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaserMinigameTests
{
    private static readonly string output = Play();
    private static readonly (string, int) lobby = (SceneManager.GetActiveScene().name, GameObject.FindGameObjectsWithTag("LaserJumpingPlayer").Length);

    private static string Play() {
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        Program.Main();
        return writer.ToString();
    }

    /// <summary>
    /// Takes the first match only. A text that was never printed leaves an empty group, and
    /// double.Parse throws.
    /// </summary>
    private static double At(string text) {
        return double.Parse(Regex.Match(output, @"([\d.]+)  " + Regex.Escape(text)).Groups[1].Value);
    }

    [Fact]
    public void RoundsPlaySequencesOfTheirBandAndEndByCountdownOrWhenEveryPlayerIsHit() {
        string rounds = string.Join(" ", Regex.Matches(output, @", difficulty \d|ends: \w+").Select(m => m.Value));
        // All three Falls strings contain 3, so round 3 is the only round in which every player is
        // hit.
        Assert.Equal(", difficulty 1 ends: countdown , difficulty 3 ends: countdown , difficulty 3 ends: every , difficulty 3 ends: countdown , difficulty 5 ends: countdown", rounds);
        Assert.Equal(At("round 1 starts") + 10, At("round 1 ends"), 0.1);
        Assert.Equal(At("round 3 ends") + 11, At("round 4 starts"), 0.2);
    }

    [Fact]
    public void LasersAndDividersComeAtTheirTimesAndHitPlayersInTheirWay() {
        double start = At("round 1 starts");
        Assert.Equal(start + 1, At("laser at (-8.58, 0.80, -44.54)"), 0.06);
        Assert.Equal(start + 1 + 2.46 / 4, At("Alice hit"), 0.06);
        Assert.Equal(start + 3.5, At("HorizontalArc on"), 0.06);
        Assert.Equal(start + 6, At("HorizontalLaser on"), 0.06);
    }

    [Fact]
    public void LeaderboardPlacesTheLongestSurvivorFirst() {
        // Matches the record's generated ToString, such as PlayerPlacement { placement = 1,
        // connectionId = 3 }: Carol (connection 3) first and Alice (connection 1) last.
        Assert.Matches("Leaderboard: .*t = 1, c.* = 3 }.*t = 2, c.* = 2 }.*t = 3, c.* = 1 }", output);
    }

    [Fact]
    public void EndScreenShowsARowPerPlayer() {
        Assert.Matches(@"end screen: 1  CAROL  00:4.\...\n.*end screen: 2  BOB  .*\n.*end screen: 3  ALICE  ", output);
    }

    [Fact]
    public void PlayersReturnToTheLobbyWithoutTheirBodies() {
        Assert.Equal((SCENES.LOBBY_RUNNING, 0), lobby);
    }

    [Fact]
    public void OnlySurvivorsOfTheDifficulty5RoundGetItsAchievement() {
        // Carol's Falls lacks 5, so she alone is not hit in round 5.
        Assert.Contains("Alice's achievements: \nBob's achievements: \nCarol's achievements: LaserJumpDifficulty5\n", output);
    }

    [Fact]
    public void SkippingTheAnimationStartsTheRoundAtOnce() {
        // Rebuilds over the state Main left behind; the static lobby snapshot was already taken.
        Program.Build(true);
        for (int frame = 0; frame < 200 && !LaserMinigame.vulnerable; frame++) {
            Program.Step();
        }
        LaserMinigameMapAnimation map = UnityEngine.Object.FindObjectOfType<LaserMinigameMapAnimation>();
        Assert.True(map.EdgeLaser.All(e => e.activeSelf) && map.MainCamera.activeSelf && !map.AnimationCamera.activeSelf);
        Assert.Null(map.gameObject.GetComponent<Animator>().state);
    }

    [Fact]
    public void LaserWithUnknownCornerStaysAtZeroAndUnknownTypeGetsTheFirstRenderer() {
        Laser laser = new GameObject("Laser").AddComponent<Laser>();
        laser.Init(new Laser._LaserData { spawn = new Laser._Spawn { from = "MIDDLE", to = "LEFT_TOP" }, type = 9 });
        Assert.True(laser.transform.position == Vector3.zero);
        Assert.Same(LaserMinigame.GetLaserRendererTypeByIndex(0), LaserMinigame.GetLaserRendererTypeByIndex(9));
    }
}

/*
 * Wait runs an action after a delay on a throwaway object kept across scene loads, so a scene
 * switch doesn't end the wait; the object is destroyed just before the action. RandomArrayElement
 * throws on an empty array.
 */
using System;
using System.Collections;
using UnityEngine;

public class HelperFunction : MonoBehaviour
{
    private static readonly System.Random random = new System.Random();

    public static void Wait(float seconds, Action action) {
        GameObject runner = new GameObject("HelperFunction");
        DontDestroyOnLoad(runner);
        runner.AddComponent<HelperFunction>().StartCoroutine(WaitThenRun(seconds, action, runner));
    }

    private static IEnumerator WaitThenRun(float seconds, Action action, GameObject runner) {
        yield return new WaitForSeconds(seconds);
        Destroy(runner);
        action();
    }

    public static T RandomArrayElement<T>(T[] array) {
        return array[random.Next(array.Length)];
    }
}

/*
 * Shows currentTime each frame as mm:ss, rounded up (4.2 gives 00:05), but never lowers it. -1
 * means idle; at zero or below it shows 00:00, sets timeUp and goes idle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DigitalTimerCountdown : MonoBehaviour
{
    [SerializeField]
    private Text text;
    public float currentTime = -1;
    public bool timeUp;

    private void Update() {
        if (currentTime == -1) {
            return;
        }
        if (currentTime <= 0) {
            currentTime = -1;
            timeUp = true;
            setText(0);
            return;
        }
        setText(currentTime);
    }

    public void setText(float time) {
        text.text = TimeSpan.FromSeconds(Math.Ceiling(time)).ToString(@"mm\:ss");
    }
}

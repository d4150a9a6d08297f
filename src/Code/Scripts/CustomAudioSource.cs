/*
 * Wraps an AudioSource. FadeOut brings the volume down to zero, stops, then restores the starting
 * volume for the next Play.
 */
using System.Collections;
using UnityEngine;

public class CustomAudioSource : MonoBehaviour
{
    [SerializeField]
    private AudioSource source;

    public void Play() {
        source.Play();
    }

    public void Stop() {
        source.Stop();
    }

    public void FadeOut() {
        StartCoroutine(FadeOutVolume());
    }

    private IEnumerator FadeOutVolume() {
        float volume = source.volume;
        while (source.volume > 0) {
            // Each frame subtracts the starting volume times deltaTime, so a fade takes about a
            // second: 20 steps at 50 ms frames.
            source.volume -= volume * Time.deltaTime;
            yield return null;
        }
        Stop();
        source.volume = volume;
    }
}

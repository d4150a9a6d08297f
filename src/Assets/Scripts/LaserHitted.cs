/*
 * Marks its body as hit, only on the server and only while LaserMinigame.vulnerable, and totals
 * the unhit seconds across all vulnerable phases. Reset clears the hit but not the time.
 */
using Mirror;
using UnityEngine;

public class LaserHitted : NetworkBehaviour
{
    [SyncVar]
    public bool hitted_sync;
    public float timeSurvived;

    private void Update() {
        if (LaserMinigame.vulnerable && !hitted_sync) {
            timeSurvived += Time.deltaTime;
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (isServer && LaserMinigame.vulnerable) {
            hitted_sync = true;
        }
    }

    public void Reset() {
        hitted_sync = false;
    }
}

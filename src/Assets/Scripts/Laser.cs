/*
 * Moves one spawned laser from its start to its target at a fixed speed and, on the server,
 * destroys it on arrival. Init sets the start, target and facing from LaserMinigame's direction
 * tuple and adds a copy of the chosen renderer as a child.
 */
using Mirror;
using System;
using UnityEngine;

public class Laser : NetworkBehaviour
{
    public Quaternion RotationQuaternion { get; private set; }
    private Vector3 target;
    private float speed;

    public void Init(_LaserData laserData) {
        Tuple<Vector3, Vector3, Vector3> directions = LaserMinigame.GetTupleOfPossibleLaserMovingDirections(laserData.spawn.from, laserData.spawn.to);
        transform.position = directions.Item1;
        target = directions.Item2;
        speed = laserData.speed;
        RotationQuaternion = Quaternion.LookRotation(directions.Item3 - directions.Item1);
        Instantiate(LaserMinigame.GetLaserRendererTypeByIndex(laserData.type), transform);
    }

    private void Update() {
        // Speed is distance per second: at speed 4 and 50 ms frames the laser moves 0.2 a frame,
        // and it lands exactly on target once it is closer than that.
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if (isServer && transform.position == target) {
            NetworkServer.Destroy(gameObject);
        }
    }

    [System.Serializable]
    public class _LaserData
    {
        public _Spawn spawn;
        public float speed;
        public int type;
    }

    [System.Serializable]
    public class _Spawn
    {
        public float time;
        public string from;
        public string to;
    }
}

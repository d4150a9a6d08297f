// Stand-in for Mirror, which can't be had here: one process is the host, and nothing goes over a network.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror;

public class SyncVarAttribute : Attribute
{
}

public class ServerAttribute : Attribute
{
}

public class NetworkConnectionToClient
{
    public int connectionId;
}

public class NetworkIdentity : MonoBehaviour
{
    public NetworkConnectionToClient connectionToClient;
}

public class NetworkBehaviour : MonoBehaviour
{
    public bool isServer => NetworkServer.active;
    public NetworkConnectionToClient connectionToClient => gameObject.GetComponent<NetworkIdentity>().connectionToClient;
}

public static class NetworkServer
{
    public static bool active;

    /// <summary>
    /// An empty body here, unlike Mirror, which spawns the object on connected clients.
    /// </summary>
    public static void Spawn(GameObject obj) {
    }

    public static void Destroy(GameObject obj) {
        UnityEngine.Object.Destroy(obj);
    }
}

public class NetworkManager
{
    public static NetworkManager singleton = new NetworkManager();

    public void ServerChangeScene(string newSceneName) {
        SceneManager.LoadScene(newSceneName);
    }
}

/*
 * Has Mirror's network manager change the scene; marked server-only.
 */
using Mirror;

public class LobbyClient : NetworkBehaviour
{
    [Server]
    public void ChangeSceneFromServer(string scene) {
        NetworkManager.singleton.ServerChangeScene(scene);
    }
}

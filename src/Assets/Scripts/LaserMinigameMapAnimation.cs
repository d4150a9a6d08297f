/*
 * Provides camera, arc, edge-laser and animator switches for the minigame's intro and end
 * sequences. Init swaps to the animation camera and hides arcs and edge lasers. EndAnimation swaps
 * back to the main camera and starts the first round through LaserMinigame.InitLasers.
 * PlayEndCutScene forces the UI to render and returns to the animation camera, and
 * SwitchSceneToLobby sends everyone back to the lobby from the server.
 */
using Mirror;
using UnityEngine;

public class LaserMinigameMapAnimation : NetworkBehaviour
{

    public GameObject[] Arcs;
    public GameObject[] EdgeLaser;
    public GameObject MainCamera;
    public GameObject AnimationCamera;
    public GameObject PolypeerGameMaster;
    public GameObject LaserMinigameGameObject;

    public void Init() {
        MainCamera.SetActive(false);
        AnimationCamera.SetActive(true);
        DisableArcs();
        DisableEdgeLasers();
        

    }
    public void EnableArc(int a) {
        Arcs[a].SetActive(true);
    }
    public void DisableArcs() {
        foreach (var c in Arcs) {
            c.SetActive(false);
        }
        
    }
    public void EnableEdgeLasers() {
        foreach (var i in EdgeLaser) {
            i.SetActive(true);
        }
        
    }
    public void DisableEdgeLasers() {
        foreach (var i in EdgeLaser) {
            i.SetActive(false);
        }
    }
    public void SwitchAnimationPolyPeerGameMaster(int a) {
        // Sets the integer parameter "Anim" on the Animator of the PolypeerGameMaster object.
        PolypeerGameMaster.GetComponent<Animator>().SetInteger("Anim", a);
        
    }

    public void EndAnimation() {

        Debug.Log("game start");

        MainCamera.SetActive(true);
        AnimationCamera.SetActive(false);
        LaserMinigameGameObject.GetComponent<LaserMinigame>().InitLasers();
    }

    public void PlayEndCutScene() {
        LaserJumpingUIHandler.instance.forceRender(true);
        MainCamera.SetActive(false);
        AnimationCamera.SetActive(true);
       

    }

    public void SwitchSceneToLobby() {
        // Only the server changes the scene, through the first LobbyClient found.
        if (isServer) {
            FindObjectOfType<LobbyClient>().ChangeSceneFromServer(SCENES.LOBBY_RUNNING);
        }
    }
}

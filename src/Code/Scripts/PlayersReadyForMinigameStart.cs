/*
 * When its object is destroyed, it destroys every active object whose tag equals the shared static
 * TagToDeleteAfterDestroyStatic.
 */
using UnityEngine;

public class PlayersReadyForMinigameStart : MonoBehaviour
{
    public static string TagToDeleteAfterDestroyStatic;

    private void OnDestroy() {
        foreach (GameObject player in GameObject.FindGameObjectsWithTag(TagToDeleteAfterDestroyStatic)) {
            Destroy(player);
        }
    }
}

/*
 * Holds one minigame's scene name, display name, description, image and player-count limits.
 */
using UnityEngine;

public class Minigame : MonoBehaviour
{
    [SerializeField]
    public string scene;

    [SerializeField]
    public string minigameName;

    [SerializeField]
    public string description;

    [SerializeField]
    public Texture2D image;

    [SerializeField]
    public int minPlayer;

    [SerializeField]
    public int maxPlayer;
}

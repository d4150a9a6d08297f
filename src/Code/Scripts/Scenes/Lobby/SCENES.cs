/// <summary>
/// Scene name constants; Program runs until LOBBY_RUNNING is the active scene.
/// </summary>
public static class SCENES
{
    public const string LOBBY_RUNNING = "LobbyRunning";
}

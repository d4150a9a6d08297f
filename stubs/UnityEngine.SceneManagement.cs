// Stand-in for Unity's scene manager, which can't be had here.
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;
}

public static class SceneManager
{
    private static Scene active;

    public static Scene GetActiveScene() {
        return active;
    }

    /// <summary>
    /// Loads at once here; Unity finishes loading next frame.
    /// </summary>
    public static void LoadScene(string sceneName) {
        foreach (GameObject obj in Engine.scene.Where(g => !g.kept).ToArray()) {
            Object.Destroy(obj);
        }
        active = new Scene { name = sceneName };
    }
}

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

    // Destroys every scene object not kept by DontDestroyOnLoad.
    public static void LoadScene(string sceneName) {
        foreach (GameObject obj in Engine.scene.Except(Engine.kept).ToArray()) {
            Object.Destroy(obj);
        }
        active = new Scene { name = sceneName };
    }
}

// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.Rendering namespaces (engine not available
// here): the game imports them; it loads scenes with Application.LoadLevelAsync and its own SceneManager.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}

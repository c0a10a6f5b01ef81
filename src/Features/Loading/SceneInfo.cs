#if UNITY_EDITOR
using UnityEditor;
#else
using UnityEngine.SceneManagement;
#endif

namespace Features.Loading
{
    public enum SceneInfo
    {
        Menu,
        Game
    }
}

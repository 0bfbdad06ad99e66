/*
 * Tears down the GameLogic and MusicManager singletons and their scene object, then loads scene 0
 * to start over.
 */
using UnityEngine;

public class LoadSceneOne : MonoBehaviour
{
    void Start() {
        Singleton<GameLogic>.instance.Destroy(true);
        Singleton<MusicManager>.instance.Destroy(true);
        GameObject.DestroyImmediate(GameObject.Find("GameLogic"));
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }
}

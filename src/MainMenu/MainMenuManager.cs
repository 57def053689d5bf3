/*
 * Starts loading the scene named by gameSceneName asynchronously as soon as the menu starts, with
 * a coroutine that yields each frame until the load reports done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MainMenu
{
    public class MainMenuManager : MonoBehaviour
    {
        #region Scene Loader

        [SerializeField]
        private string gameSceneName;

        private void Start()
        {
            LoadSceneAsync();
        }

        private void LoadSceneAsync()
        {
            StartCoroutine(LoadSceneAsyncCor());
        }

        IEnumerator LoadSceneAsyncCor()
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(gameSceneName);

            while (!asyncLoad.isDone)
                yield return null;
        }

        #endregion
    }
}

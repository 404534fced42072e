/*
 * Waits two seconds after start, then loads the scene at build index 1 asynchronously, polling
 * every tenth of a second until it finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(LoadSceneAsync(1));
    }

    void Update() { }
    private IEnumerator LoadSceneAsync(int sceneId)
    {
        yield return new WaitForSeconds(2f);
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneId);
        while (!operation.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }
}

// Small working replacement of the Ricimi UI pack's Popup and Transition scripts, not served by
// any registry; written from their callers (src/Ricimi/PopupOpener.cs, SceneTransition.cs) and
// the neighbouring src/Ricimi/*.cs.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ricimi
{
    // A popup window: Open shows it at its full size (PopupOpener leaves it at scale zero).
    public class Popup : MonoBehaviour
    {
        public void Open()
        {
            gameObject.SetActive(true);
            transform.localScale = Vector3.one;
        }
    }

    // Loads a scene after a fade of the given duration, run by a helper object that survives
    // the scene change and then removes itself. Nothing is drawn, so the colour is unused.
    public class Transition : MonoBehaviour
    {
        public static void LoadLevel(string level, float duration, Color color)
        {
            var helper = new GameObject("Transition");
            DontDestroyOnLoad(helper);
            var transition = helper.AddComponent<Transition>();
            transition.StartCoroutine(transition.RunTransition(level, duration));
        }

        private IEnumerator RunTransition(string level, float duration)
        {
            yield return new WaitForSeconds(duration);
            SceneManager.LoadScene(level);
            Destroy(gameObject);
        }
    }
}

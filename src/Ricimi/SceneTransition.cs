using UnityEngine;

namespace Ricimi
{
    // Simple script used to start a transition, which is taken care of by the Transition class.
    public class SceneTransition : MonoBehaviour
    {
        public string scene = "<Insert scene name>";
        public float duration = 1.0f;
        public Color color = Color.black;

        public void PerformTransition()
        {
            // Passes the Inspector values unchanged; Transition.LoadLevel does the loading.
            Transition.LoadLevel(scene, duration, color);
        }
    }
}

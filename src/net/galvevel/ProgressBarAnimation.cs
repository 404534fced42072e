/*
 * Animates a bar that fills toward a ratio. StartAnimation writes the raw number to the Value
 * label, stores it as a fraction of a reference and restarts from zero. Update then widens the
 * BarLevel child in ticks of at least 0.1 s until it reaches that fraction. After WaitDelay
 * seconds the bar falls to zero at the faster SpeedDown rate and rises again, and this repeats
 * while the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.galvevel
{
    public class ProgressBarAnimation : MonoBehaviour
    {
        public float value;
        public bool isRunning;
        public float SpeedUp = 3.0f; // Vitesse de rotation dans le sens horaire (montée)
        public float SpeedDown = 15.0f; // Vitesse de rotation dans le sens antihoraire (baisse)
        public float WaitDelay = 5.0f; // Temps d'attente entre deux animations successives (en secondes)

        private float direction = 1.0f; // Sens de rotation initial
        private float speed = 0.1f;
        private float level;
        private GameObject GO_BarLevel;
        private float interval;
        private GameObject GO_Value;

        void Start()
        {
            // A random multiplier is applied to both rates, so bars do not move in step; with
            // speed 0.02 and SpeedUp 3 each tick adds 0.06.
            speed = Random.Range(0.01f, 0.03f);

            GO_BarLevel = gameObject.transform.Find("Progress Bar/BarLevel").gameObject ;
            
            GO_BarLevel.GetComponent<Image>().color = Color.white;
        }

        public void StartAnimation(float _value , int RefValue, string ValueName)
        {
            GO_Value = gameObject.transform.Find("Value").gameObject;
            GO_Value.GetComponent<Text>().text = "" + _value;
            // A zero reference gives a target of 0 instead of dividing by zero; otherwise 30 of 40
            // gives 0.75.
            if (RefValue == 0)
            {
                value = 0;
            }
            else
            {
                value = _value / RefValue;
            }
                    
            level = 0;
            isRunning = true;
        }
        void Update()
        {
            
            // interval keeps growing while stopped, which is what times the WaitDelay pause.
            interval += Time.deltaTime;
            if (isRunning == true)
            {
                if(interval > 0.1f)
                {
                    interval = 0.0f;
                    if (direction == 1)
                    {
                        level += direction * SpeedUp * speed;
                    }
                    else
                    {
                        level += direction * SpeedDown * speed;
                    }
                    // Vérifier les limites pour inverser le sens de rotation
                    if (level < 0.0f)
                    {
                        level = 0.0f;
                        direction *= -1; // Inverser le sens de rotation

                        
                    }

                    // Reaching the target clamps to it, turns the direction downward and stops, so
                    // the next run starts with the fall. For a target of 0.5, rising by 0.06
                    // passes it on the ninth tick; falling by 0.3 goes 0.5, 0.2 and then below
                    // zero, where the check above clamps to 0 and turns upward again.
                    if (level > 1.0f || level > value)
                    {
                        level = value;
                        direction *= -1; // Inverser le sens de rotation
                        isRunning = false;
                    }
                    


                    try
                    {
                        ShowTimerLevel();
                    }
                    catch
                    {
                    }

                }

            }
            else if (interval >= WaitDelay)
            {
                isRunning = true;
                interval = 0;
            }
            
        }


        public void ShowTimerLevel()
        {
            // A zero level becomes 0.01 and is written back to the field, so the bar keeps a
            // sliver and the next step starts from 0.01.
            if (level == float.NaN || level == 0)
            {
                level = 0.01f;
            }


            try
            {
                GO_BarLevel.transform.localScale = new Vector3(level, 1, 1);

            }
            catch
            {
            }
        }

        public GameObject FindGameObjectInChildren(GameObject parentGameObject, string gameObjectName)
        {
            // The name is a path relative to the parent, as in Start's "Progress Bar/BarLevel"; a
            // miss is reported through Log.w and gives null.
            Transform child = parentGameObject.transform.Find(gameObjectName);
            if (child != null)
            {
                return child.gameObject;
            }
            else
            {
                Log.w("Le GameObject " + gameObjectName + " n'a pas été trouvé dans la descendance de " + parentGameObject.name);
                return null;
            }
        }
    }
}

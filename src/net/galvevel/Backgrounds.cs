using UnityEngine;
using UnityEngine.UI;
using net.galvevel;

namespace net.galvevel
{
    public class Backgrounds : MonoBehaviour
    {
        private Backgrounds Instance;

        private Image BackGroundImageComponent;

        public Sprite[] BackGroundSprites;

        private void Awake()
        {
            Instance = this;
        }

        // Start is called before the first frame update
        void Start()
        {

            // Needs an Image on this object.
            BackGroundImageComponent = GetComponent<Image>();
           ShowrBackground();


        }

        // Update is called once per frame
        void Update()
        {

        }


        /**
         * Affiche le fond d'écran.
         */
        public void ShowrBackground()
        {
            // Shows the stored sprite; BackGroundSprites needs at least one entry.
            int BackGroundId = Mathf.Clamp(DataManager2.GetBackgroundId(), 1, BackGroundSprites.Length);
            Debug.Log("ShowrBackground no " + BackGroundId);

            BackGroundImageComponent.sprite = BackGroundSprites[BackGroundId-1];


        }



        /**
    * Affiche le prochain background.
    */
        public void NextBackground()
        {
        
            int BackGroundId = DataManager2.GetBackgroundId() ;

            // Stored ids run 1 to Length: below 1 is treated as 1 and the last wraps, e.g. with 3
            // sprites 1 becomes 2 and 3 becomes 1.
            if (BackGroundId < 1)
            {
                BackGroundId = 1;
            }


            if (BackGroundId == BackGroundSprites.Length)
            {
                BackGroundId = 1;

            }
            else
            {
                 BackGroundId += 1;
            }

            DataManager2.SetBackgroundId(BackGroundId);

         
            ShowrBackground();
        }


    }

}

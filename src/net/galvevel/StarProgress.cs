/*
 * Shows a score as a row of stars. SetValue takes a count in stars, fills one star per whole unit
 * and fills the next star by the leftover fraction. Each star needs StarImage and Text children,
 * and ShowText sets whether the labels are visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.galvevel
{
    public class StarProgress : MonoBehaviour
    {
        public Image[] stars;
        private int[] thresholds = new int[] { 100, 300, 800, 1500, 5000, 10000, 20000, 50000, 100000, 1000000 };
        public bool ShowText;
        private int gamesWon;

        public void SetValue(float level)
        {
            // Ici, vous pouvez mettre à jour les remplissages des étoiles en fonction du nombre de parties gagnées
            UpdateStarFillAmounts(level);
        }
        void UpdateStarFillAmounts(float level)
        {
            // level is used up as the loop walks the stars. For example, 2.5 over five stars fills
            // the first two, fills the third by half with label 5 and leaves the last two empty.
            // Any amount beyond the star count is dropped, and zero or less leaves every star
            // empty.
            for (int i = 0; i < stars.Length; i++)
            {
                GameObject Starimage = stars[i].transform.Find("StarImage").gameObject;
                GameObject textStar = stars[i].transform.Find("Text").gameObject;

                textStar.SetActive(ShowText);

                // Each star is emptied first, so a smaller value clears stars filled by an earlier
                // call.
                Starimage.GetComponent<Image>().fillAmount = 0;

                if (level >= 1)
                {
                    Starimage.GetComponent<Image>().fillAmount = 1;
                    textStar.GetComponent<Text>().text = "";
                    level--;
                }
                else   
                    if (level > 0)
                {
                    // Once the whole stars are taken, level is below 1, so this is its fraction;
                    // the label shows only the tenths digit, and zeroing level empties the
                    // remaining stars.
                    float partieDecimale = level - (float)System.Math.Floor(level);
                    Starimage.GetComponent<Image>().fillAmount = partieDecimale;
                    textStar.GetComponent<Text>().text = "" + System.Math.Floor(partieDecimale * 10);
                    level = 0;
                }
                else
                {
                    textStar.GetComponent<Text>().text = "";
                }
            }
        }
        void UpdateStarFillAmounts_old()
        {
            int gamesRemaining = gamesWon;

            for (int i = 0; i < stars.Length; i++)
            {
                GameObject Starimage = stars[i].transform.Find("StarImage").gameObject;
                GameObject textStar = stars[i].transform.Find("Text").gameObject;

                textStar.SetActive(ShowText);

                Starimage.GetComponent<Image>().fillAmount = 0;
                if (gamesWon >= thresholds[i])
                {
                    Starimage.GetComponent<Image>().fillAmount = 1;
                    textStar.GetComponent<Text>().text = "" + thresholds[i];
                }
                else if (gamesRemaining > 0)
                {
                    Starimage.GetComponent<Image>().fillAmount = (float)gamesRemaining / (float)(thresholds[i]);

                    textStar.GetComponent<Text>().text = "" + Mathf.Min(gamesRemaining, thresholds[i]);
                }
                else
                {
                    textStar.GetComponent<Text>().text = "";
                }
                gamesRemaining -= thresholds[i];
            }
        }
    }
}

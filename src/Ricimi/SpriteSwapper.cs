using UnityEngine;
using UnityEngine.UI;

namespace Ricimi
{
    // This script can be used to swap sprites of an image component. When the swap method
    // is called, the image alternates between the two sprites.
    public class SpriteSwapper : MonoBehaviour
    {
        // This is the sprite that's going to be enabled on start
        public Sprite enabledSprite;

        // This is the sprite that's going to be disabled on start
        public Sprite disabledSprite;

        private Image m_image;
        /// <summary>
        /// True means enabledSprite is current, so the first swap shows disabledSprite; the Image
        /// keeps its own sprite until then.
        /// </summary>
        private bool m_swapped = true; // start on

        public void Awake()
        {
            // Needs an Image on this object; without one SwapSprite throws.
            m_image = GetComponent<Image>();
        }

        public void SwapSprite()
        {
            if (m_swapped)
            {
                m_swapped = false;
                m_image.sprite = disabledSprite;
            }
            else
            {
                m_swapped = true;
                m_image.sprite = enabledSprite;
            }
        }
    }
}

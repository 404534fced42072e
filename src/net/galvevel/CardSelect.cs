using UnityEngine;

namespace net.galvevel
{
    /// <summary>
    /// Handles input on the local player's cards: a double click or a drag of at least 2 frames
    /// plays the card, and hovering zooms it. It sits on a child object and moves its parent.
    /// </summary>
    public class CardSelect : MonoBehaviour
    {   
        private GameObject GO_Parent;
        private CardManager card;        // Card object

        public float scale_zoom = 1.5f;
        public float pixelsToMove = 15f;
        private Vector3 startPosition;   // Position initiale de l'objet
        private Camera mainCamera;
        private int NbDrag = 0;
        private float lastClickTime = 0; // Temps du dernier clic
        private float doubleClickThreshold = 0.3f; // Temps max entre deux clics pour être un double clic

        // Start is called before the first frame update
        void Start()
        {
            GO_Parent = this.transform.parent.gameObject;
            card = GetComponentInParent<CardManager>();
            mainCamera = Camera.main;
        }

        // Update is called once per frame
        void Update()
        {
        }


        // Le code a exécuter lorsque l'on clique sur la carte
        public void OnMouseDown()
        {
            // On ne peut pas taper les cartes des autres joueurs
            if (card.player_no != 4)
            {
                return;
            }

            // During the gift phase a single click selects at once, with no drag or double-click
            // check.
            if (GameManager.Instance.isLeekhaGiftTime)
            {
                GameManager.Instance.onCardSelected(card);
                return;
            }

            // Vérifier si c'est un double clic
            if (Time.time - lastClickTime <= doubleClickThreshold)
            {
                HandleDoubleClick();
                lastClickTime = 0; // Réinitialiser après le double clic
                return;
            }
            lastClickTime = Time.time;

            startPosition = GO_Parent.transform.localPosition; // Stocker la position initiale de l'objet

            Vector3 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.z = 0;
            NbDrag = 0;
        }

        public void OnMouseDrag()
        {
            // On ne peut pas taper les cartes des autres joueurs
            if (card.player_no != 4)
            {
                return;
            }

            // On ne peut pas déplacer les cartes si ce n'est pas à nous de jouer
            if (!GameManager.Instance.isPlayCardAllowed)
            {
                return;
            }

            // The lift is capped at 6 drag events, so the card rises at most 5 steps of about 15
            // px.
            if (NbDrag > 5)
            {
                return;
            }

            // Converts the screen-pixel step into world units for an orthographic camera: world
            // height equals 2 * orthographicSize across Screen.height pixels.
            float adjustedPixelsToMove = pixelsToMove * mainCamera.orthographicSize / (Screen.height / 2f);

            GO_Parent.transform.localPosition = startPosition + new Vector3(0, NbDrag * adjustedPixelsToMove, 0); // Déplacer l'objet vers le haut
            NbDrag++;
        }

        public void OnMouseUp()
        {
            // On ne peut pas taper les cartes des autres joueurs
            if (card.player_no != 4)
            {
                return;
            }

            if (!GameManager.Instance.isPlayCardAllowed)
            {
                Log.w("OnMouseUp Not Time", 6);
                return;
            }

            // Fewer than 2 drag frames count as a plain click: the card goes back to its place and
            // is not played.
            if (NbDrag < 2)
            {
                GO_Parent.transform.localPosition = startPosition; // Retourner l'objet à sa position initiale
                return;
            }

            GameManager.Instance.onCardSelected(card);
        }

        private void HandleDoubleClick()
        {
            GameManager.Instance.onCardSelected(card);
        }
        

        public void OnPointerEnter()
        {
            card.SetScale(scale_zoom, scale_zoom);
        }


        public void OnPointerExit()
        {
            // Restores the hand scale that matches the current number of cards rather than a fixed
            // value.
            card.SetCardScaleInHand();
        }

    }
}

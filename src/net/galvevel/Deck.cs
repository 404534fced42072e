using System.Collections.Generic;
using UnityEngine;

namespace net.galvevel
{
    /// <summary>
    /// The cards of the game played: one CardManager per code of its deck, made from the card
    /// prefab and kept under this object (the pile) until they are dealt. entityId and cardCod are
    /// the code; order is its place in the deck (the sprite shown, and the order in hand).
    /// </summary>
    public class Deck : MonoBehaviour
    {
        // Singleton
        public static Deck Instance;

        [SerializeField] GameObject GO_CardPrefab;

        public List<CardManager> cardInfo = new List<CardManager>();
        public bool isDeckReady = false;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            CreateCards();
        }

        void CreateCards()
        {
            string[] codes = (DataManager.typeGame == GameCode.gameUno) ? CardGameRules52.cardCodUno : CardGameRules52.cardCod;
            CardGameRules52 CG = new CardGameRules52();
            CG.initCG(DataManager.typeGame);

            for (int i = 0; i < codes.Length; i++)
            {
                GameObject go = Instantiate(GO_CardPrefab);
                go.name = codes[i];
                CardManager card = go.GetComponent<CardManager>();
                card.entityId = codes[i];
                card.cardCod = codes[i];
                card.order = i;
                card.points = CG.getPoids(codes[i]);
                card.ChangeParent(gameObject, "deck");
                cardInfo.Add(card);
            }
            isDeckReady = true;
            Log.w("Deck ready: " + cardInfo.Count + " cards", 3);
        }
    }
}

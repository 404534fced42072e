using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace net.galvevel
{
    /// <summary>
    /// Deals cards to four players. It first places some strong or weak cards according to a
    /// per-player bias, then fills every hand up to the same count.
    /// </summary>
    public class Distribution
    {
        public CardGameRules52 CG;

        // Distributer les cartes fonction main de déclanchement
        public void DistribuerCard(ref CardGameRules52 _CG, ref PlayerData[] Players, ref List<string> list_cards_in_deck,  ref string[] pcards)
        {
            // The bias loop and NbCardByPlayer assume exactly four players, so Players and pcards
            // need at least four entries.
            int[] NbCardByPlayer = new int[4];
            CG = _CG;

            int nb_card_to_distribute;    // Le nombre de cartes restant aux joueurs avant distribution
            int nb_card_to_distribute_by_player; // Le nombre de cartes par joueur pour lancer la distribution (13...)

            // The sign of each chance sets the bias. A positive N asks for N strong cards, a
            // negative N for N weak cards, and zero for none.
            int[] Chances = new int[] { 0, 0, 0, 0 };   //pas de chances par défaut

            // Calcul des chances d'avoir des carte à points pour chaque joueur
            // DEbut
            for (int i = 0; i < 4; i++)
            {
                if (DataManager.isSingleMode)
                {
                    // In single mode only the fourth seat gets a positive bias. The other seats
                    // get a value from getRandomInt(-4, 0), so they can only be pushed weak cards.
                    if (i == 3)
                        Chances[i] = CG.GetBiasedRandom(2, 6, 3f);
                    else
                        Chances[i] = CG.getRandomInt(-4, 0);
                }
                else
                {
                    // Only players with Id 60 get a positive bias, raised by 2 in Tarneeb. Players
                    // with a negative Id get a negative one, and all others stay at 0.
                    if (Players[i].Id == 60)
                    {
                        Chances[i] = CG.GetBiasedRandom(0, 6, 3f);  // des points un peu plus fréquement
                        if (CG.typeGame == GameCode.gameTarneeb) 
                            Chances[i] += 2;
                    }
                    else if (Players[i].Id < 0)
                        Chances[i] = CG.getRandomInt(-5, 0);
                }
            }


            //UNO 7 card - Game leekha ou tarneeb 13
            nb_card_to_distribute_by_player = DataManager.typeGame == GameCode.gameUno ? 7 : 13;

            // 13 per player gives 52 cards to deal, and 7 per player in UNO gives 28.
            nb_card_to_distribute = nb_card_to_distribute_by_player * 4;


            // faire la distribution en Chance Easy/Hard
            DistributeCardsByChances(Chances, ref pcards, ref NbCardByPlayer, ref list_cards_in_deck); // Distribute cards to genérate bias

            //Remplir les Cartes qui reste dans le deck aléatoirement, avec le meme nombre de cartes pour chacun
            DistributeRemainingCards(nb_card_to_distribute - pcards.Sum(c => c.Split(':').Length - 1), 
                                nb_card_to_distribute_by_player, 
                                ref pcards, 
                                ref NbCardByPlayer, 
                                ref list_cards_in_deck);   // Distribute the remaining cards evenly.

            // UNO - Unocover the first card
            if (DataManager.typeGame == GameCode.gameUno)
            {
                // This runs after dealing, so the opened card is drawn from what is left in the
                // deck. It is appended to the fourth hand on top of its full count.
                string LastPlayedCard = OpenFirstCard(ref list_cards_in_deck);
                pcards[3] +=LastPlayedCard +":";  // Put the cover card in Player4's hand
            }
        }

         /// <summary>
         /// Distribution weight of a card: 5 or less counts as weak, above 10 as strong, and 6 to
         /// 10 is left for the even fill. Tarneeb favours the randomly chosen suit (+1, others -5).
         /// Leekha Classic inverts the weight, so a card with getPoids 2 scores 11. The JD, Spot
         /// and Pip variants and UNO favour only the listed cards (+1, others -4).
         /// </summary>
         private int GetDistributionPoids(string card, string type_card_tarneeb)
        {
             int d = CG.getPoids(card);
             if (CG.typeGame == GameCode.gameTarneeb)
            {
                if (CG.getType(card) == type_card_tarneeb)
                    d = d + 1;
                else
                    d = d - 5;
            }
            else
            if (CG.typeGame == GameCode.gameLeekhaClassic)
            {
                d = 13 - d;
            }
             else
             if ((CG.typeGame == GameCode.gameLeekhaJD)
                    || (CG.typeGame == GameCode.gameLeekhaSpot)
                    || (CG.typeGame == GameCode.gameLeekhaPip)) //JD
            {
                var cardsAssJD = new List<string>() { "1C", "RC", "DC", "1P", "RP",
                                                          "DP", "1T", "RT", "DT", "10T", "1K" };

                if (cardsAssJD.Contains(card))
                    d = d + 1;
                else
                    d = d - 4;
            }
             else
            if (CG.typeGame == GameCode.gameUno) 
            {
                var cardsUno = new List<string>() { "BT", "RR", "GR"};

                if (cardsUno.Contains(card))
                    d = d + 1;
                else
                    d = d - 4;
            }

            return d;
        }

        // Distribute cards based on Chance Easy/Hard to win the trick
         private void DistributeCardsByChances(int[] Chances,  ref string[] pcards, ref int[] NbCardByPlayer, ref List<string> list_cards_in_deck)
         {
             //Définition de la couleur pour le tarneeb
             int rt = CG.getRandomInt(0, 4);
             // rt indexes a 4-character string, so it must stay within 0..3.
             string chosen_color = "CPKT"[rt].ToString();

             Log.w("Chances "+Chances[0].ToString() + "   " + Chances[1].ToString() + "   " + Chances[2].ToString() + "   " + Chances[3].ToString(),3);

             //Faire la distrib
             var shuffledDeck = list_cards_in_deck.ToList();   // OK - because we enum the list twice during this loop.
             // Cards are removed from list_cards_in_deck inside this loop. Iterating the copy
             // avoids the InvalidOperationException a List throws when it is changed during
             // foreach.
             foreach (string card in shuffledDeck)
             {
                 int t = GetDistributionPoids(card, chosen_color);  // Poids de la carte

                 // Weak card
                 if (t <= 5)
                 {
                     // ajouter l'id du joueur correspondant à cette carte
                     for (int i = 0; i < Chances.Length; i++)
                     {
                         // The card goes to the lowest-index player still owed a weak card, and
                         // that player's chance moves one step toward zero. Cards nobody is owed
                         // stay in the deck for the even fill.
                         if (Chances[i] < 0)
                         {
                             AddCardToPlayer(i, card, ref pcards, ref NbCardByPlayer);

                             Chances[i]++;
                             list_cards_in_deck.Remove(card);
                             break;
                         }
                     }
                 }
                 else if (t > 10)   // strong strong
                 {
                     for (int i = 0; i < Chances.Length; i++)
                     {
                         if (Chances[i] > 0)
                         {
                             AddCardToPlayer(i, card, ref pcards, ref NbCardByPlayer);

                             Chances[i]--;
                             list_cards_in_deck.Remove(card);
                             break;
                         }
                     }
                 }
             }

             LogCardsDistribution(ref pcards);
        }

         /// <summary>
         /// Player numbers stored in CG.player_no are 1-based here and in DistributeRemainingCards.
         /// </summary>
         private void AddCardToPlayer(int playerIndex, string card, ref  string[] pcards, ref int[] NbCardByPlayer)
         {
             NbCardByPlayer[playerIndex]++;
             pcards[playerIndex] += card + ":";
             CG.player_no[CG.getCardIndex(card)] = playerIndex + 1;
         }


        // Distribute the remaining cards evenly.
         private void DistributeRemainingCards(int nb_card_to_distribute, int nb_card_to_distribute_by_player,
                                                        ref string[] pcards, ref int[] NbCardByPlayer, ref List<string> list_cards_in_deck)
         {
             // The deck must hold at least nb_card_to_distribute cards, otherwise indexing an
             // empty list throws.
             while (nb_card_to_distribute > 0)
             {
                 string card = GetNextCardToDistribute(ref list_cards_in_deck);

                 int SelectedPlayer = DetermineNextPlayer(NbCardByPlayer, nb_card_to_distribute_by_player);
                 NbCardByPlayer[SelectedPlayer - 1]++;
                 pcards[SelectedPlayer - 1] += card + ":";

                 CG.player_no[CG.getCardIndex(card)] = SelectedPlayer;

                 nb_card_to_distribute--;
             }
         }

         private string GetNextCardToDistribute(ref List<string> list_cards_in_deck)
         {
             string card;

             switch (DataManager.typeGame)
             {
                 case GameCode.gameTarneeb: // Tarneeb and UNO truly shuffled decks
                 case GameCode.gameUno:
                     // Takes the top card, relying on the deck order already being random.
                     card = list_cards_in_deck[0];
                     list_cards_in_deck.RemoveAt(0);
                     break;
                 default:   // Other games use random index
                     int cardsDeckIndex = CG.getRandomInt(0, list_cards_in_deck.Count);
                     card = list_cards_in_deck[cardsDeckIndex];
                     list_cards_in_deck.RemoveAt(cardsDeckIndex);
                     break;
             }
             return card;
         }

         // Determine the next player to receive a card, giving priority to the first player
         // and then to the others in order.
         private int DetermineNextPlayer(int[] NbCardByPlayer, int nb_card_to_distribute_by_player)
         {
             // Fills seat 1 to its count, then seat 2, then seat 3, and seat 4 takes everything
             // after that. The counts include biased cards, so every hand ends at the same size
             // only as long as no player was given more biased cards than the per-player count.
             if (NbCardByPlayer[0] < nb_card_to_distribute_by_player)
                 return 1;
             else if (NbCardByPlayer[1] < nb_card_to_distribute_by_player)
                 return 2;
             else if (NbCardByPlayer[2] < nb_card_to_distribute_by_player)
                 return 3;
             else
                 return 4;
         }



        // Unocover the first card
        private string OpenFirstCard(ref List<string> list_cards_in_deck)
        {
            // The loop removes only the first card scoring 9 or less. If none scores that low,
            // card ends as the last card examined and the deck is left unchanged. "B0" is kept
            // only for an empty deck.
            string card = "B0";

            for (int i=0;i< list_cards_in_deck.Count;i++)
            {
                card= list_cards_in_deck[i];
                if (CG.getUnoCardPoint(card) <= 9)
                {
                    list_cards_in_deck.RemoveAt(i);
                    break;
                }
            }

            CG.trick[CG.getCardIndex(card)] = 1;       // Mark it as played (won by player N°1)
            CG.ChangeLastPlayedCard(card);         // Change color of next card to be played

            Log.w("LastPlayedCard=" + CG.UnoLastPlayedCards[0],4);
            return card;
        }

        ////////////////////////////////////////   TRACE  ///////////////////////////

        // Show biased random results in log
        private void LogCardsDistribution(ref string[] pcards)
        {
            for (int i = 0; i < 4; i++)
                Log.w("=== Card du player " + i.ToString() + " = " + pcards[i],3);
        }
    }
}

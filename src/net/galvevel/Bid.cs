/*
 * Runs the bidding panel for one turn. bidChoiceBegin receives the bidding state, finds the seat
 * for the user id, sets the starting bid, the limits and which buttons show, and opens the panel
 * only for the seat matched by PlayerHand.Instance[3]. BidPlus and BidMoins change iBidToComfirm
 * within those limits. BidOK and BidPass call bidChoiceEnd, which hides the panel, turns the
 * choice into bidNumber and sends one "BPC" message. The static isBidConfirmed flag blocks repeat
 * sends until the next bidChoiceBegin resets it. Tarneeb and Baloot games differ in bid ceilings,
 * the pass button and the trump panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using net.galvevel;

namespace net.galvevel
{
    public class Bid : MonoBehaviour
{
    public GameObject GO_BidPanel;

 
    public GameObject GO_TarneebPanel;


    public GameObject GO_PassButton;


    public GameObject GO_OKButton;

    public Text GO_BidText;


    [HideInInspector]
    public static Bid Instance;

    [HideInInspector]
    private string typeTarneeb = "X";


    [HideInInspector]
    public static bool isVisible; // return if this bid panel is visible


    [HideInInspector]
    public static bool isBidConfirmed;

    [HideInInspector]
    public int bidNumber = 2;


    [HideInInspector]
    private int currentPlayer = 4;

    [HideInInspector]
    private int playerOrder = 1;


    [HideInInspector]
    private int currentPlayerMinBid = 2;

    [HideInInspector]
    private int iBidToComfirm ;

    int minTarneeb;

    int[] bidPlayer;

   

    int currentuserId;

    void Awake()
    {
        // The static Instance points at the most recently awakened Bid.
        Instance = this;
    }

    void Start()
    {
        PanelAnimator.ShowPanel(GO_BidPanel, false);
    }

    void Update()
    {
            
        }


    private void CheckTarneebButtons()
        {
            // These letters are child names under GO_TarneebPanel. The child that matches
            // typeTarneeb shows its "Checked" child and is enlarged; every other child is reset to
            // scale 1.
            string[] arr = { "C", "P", "K", "T" };

            for (int i = 0; i < 4; i++)
            {
                GameObject g = GO_TarneebPanel.transform.Find(arr[i]).gameObject;
                if (typeTarneeb == arr[i])
                {
                    g.transform.Find("Checked").gameObject.SetActive(true);
                    g.transform.localScale = new Vector3(1.4f, 1.3f, 0.1f);
                }
                else
                {
                    g.transform.Find("Checked").gameObject.SetActive(false);
                    g.transform.localScale = new Vector3(1, 1, 0.1f);
                }
            }


        }



        public void ChangeTarneeb(string s)
        {
            typeTarneeb = s;
            Log.w("ChangeTarneeb to " + s, 2);
            CheckTarneebButtons();
            // Bid keeps no other copy of the trump: bidChoiceEnd reads it from
            // GameManager.Instance.Tarneeb and sends it as s1.
            GameManager.Instance.Tarneeb = typeTarneeb;
        }



        /**
        * Start Bid Selection fo the next player
        */
        public void bidChoiceBegin(int user_id,int bestBid,int po, int[] bid_Player, string typeTarneeb, int minBid, string tarneeb)
    {
            // This reset lets the new turn send exactly one bid.
            isBidConfirmed = false;
          
            // Find in wich  position is this user ID 
            currentPlayer =  (PlayerHand.Instance[0].userId==user_id) ? 1 : 
            (PlayerHand.Instance[1].userId == user_id) ? 2 :
            (PlayerHand.Instance[2].userId == user_id) ? 3 :
            (PlayerHand.Instance[3].userId == user_id) ? 4 : 0;

        

            // The previous trump choice is kept across turns.
            currentPlayerMinBid = minBid;
            playerOrder = po;
            currentuserId = user_id;
            // The array is held by reference and compared against in bidChoiceEnd. It needs at
            // least four entries, because the log line reads indexes 0 to 3.
            bidPlayer = bid_Player;


            Log.w("bidChoiceBegin user_id=" + user_id + "  bestBid=" + bestBid + "   playerOrder=" + playerOrder + "   bid_Player=" + bid_Player[0]+":" + bid_Player[1] + ":" + bid_Player[2] + ":" + bid_Player[3] + "   typeTarneeb=" + typeTarneeb + "   minBid=" + minBid,2);

            if (DataManager.typeGame== GameCode.gameBaloot)
            {
                iBidToComfirm = bestBid;
                GO_TarneebPanel.SetActive(false);

            }
            else
            {
                iBidToComfirm = bestBid;

                GO_TarneebPanel.SetActive(true);
                ChangeTarneeb(tarneeb);
            }

            // In Tarneeb, when playerOrder is 4 and no one has a positive bid, the minimum becomes
            // 7 and passing is not offered. For example, bestBid 5 becomes 7.
            if ((DataManager.typeGame == GameCode.gameTarneeb) && (playerOrder == 4) && (bidPlayer[0] <= 0) && (bidPlayer[1] <= 0) && (bidPlayer[2] <= 0) && (bidPlayer[3] <= 0))
            {
                minTarneeb = 7;
                iBidToComfirm = Math.Max(iBidToComfirm, 7);
            }
            else
            {
                minTarneeb = 0;
            }


            GO_PassButton.SetActive (DataManager.typeGame == GameCode.gameTarneeb && minTarneeb == 0);
            // OK always shows in Baloot. In Tarneeb it shows only for a positive bid, so it is
            // hidden while the value is still -1, before the line below changes it to 0.
            GO_OKButton.SetActive(DataManager.typeGame == GameCode.gameBaloot || iBidToComfirm > 0);


            Log.w("==----- bidChoiceBegin for Player UserId  " + user_id + " has iBidToComfirm=" + iBidToComfirm+"  isVisible="+ isVisible, 4);
          
            iBidToComfirm = (iBidToComfirm == -1) ? 0 : iBidToComfirm;

            CheckTarneebButtons();
            GO_BidText.text = iBidToComfirm.ToString();



            // For any other seat the state is prepared, but the panel stays hidden.
            if (currentPlayer == 4)// Pour l'utilisateur
            {
                Log.w("Showing selection BID="+iBidToComfirm, 4);
                BidShow(true);

                GO_BidText.text = iBidToComfirm.ToString();

                BidAnimationStart();

            }


        }



        /**
         * Augmente  ou abaisse l'enchere ce nombre ne doit pas dépasêt la fourchette donnée [cureentPlayerMinBid..?]
         * plus : +1
         * moin : -1 
         */
        public void BidPlus()
        {
            // The ceiling is 13 in Tarneeb and 10 in Baloot. At the ceiling, only the text is
            // refreshed.
            if (iBidToComfirm < (DataManager.typeGame == GameCode.gameTarneeb ? 13 : 10))
            {

                SoundManager.Instance.play(4);



                iBidToComfirm++;

                // A Tarneeb raise jumps up to currentPlayerMinBid. For example, 0 with a minimum
                // of 7 goes to 1 and then to 7.
                if ((DataManager.typeGame == GameCode.gameTarneeb) && (iBidToComfirm < currentPlayerMinBid)) // Tarneeb only
                {
                    iBidToComfirm = currentPlayerMinBid;
                }


                GO_PassButton.SetActive(DataManager.typeGame == GameCode.gameTarneeb && minTarneeb == 0);
                GO_OKButton.SetActive(DataManager.typeGame == GameCode.gameBaloot || iBidToComfirm > 0);

            }

            GO_BidText.text = iBidToComfirm.ToString();
            Log.w("iBidToComfirm="+iBidToComfirm, 2);
        }

        public void BidMoins()
        {
            // The bid only decreases while it is above currentPlayerMinBid.
            if (iBidToComfirm > currentPlayerMinBid)
            {
                SoundManager.Instance.play(4);

                iBidToComfirm--;


            }

            GO_PassButton.SetActive(DataManager.typeGame == GameCode.gameTarneeb && minTarneeb == 0);
            GO_OKButton.SetActive (DataManager.typeGame == GameCode.gameBaloot || iBidToComfirm > 0);

            GO_BidText.text = iBidToComfirm.ToString();
            Log.w("iBidToComfirm=" + iBidToComfirm,2);
        }



        public void BidOK()
        {
            SoundManager.Instance.play(4);
            bidChoiceEnd();
        }


        public void BidPass()
        {
                // A pass is stored as -1 but displayed as 0.
                iBidToComfirm = -1;
                GO_BidText.text = "0";
                bidChoiceEnd();
        }




        public void bidChoiceEnd()
        {
            Log.w("==>>> bidChoiceEnd() for player:" + currentPlayer + " Order:" + playerOrder + " with BID:"+ iBidToComfirm+ "   isBidConfirmed="+ isBidConfirmed, 4);

            BidShow(false);

            // A second call after confirmation only hides the panel and sends nothing.
            if (isBidConfirmed) {
                Log.w("Bid alreday confirmed !!!", 6);

                return;
            }


            if (DataManager.typeGame == GameCode.gameTarneeb) {
                // In Tarneeb, a zero bid, or any bid not strictly greater than every bidPlayer
                // entry, is sent as -1. With bidPlayer {7,-1,8,-1}, a bid of 8 becomes -1 and a
                // bid of 9 stays 9.
                bidNumber =  (iBidToComfirm == 0) ? -1 : iBidToComfirm;
                if (bidNumber <= bidPlayer[0] || bidNumber <= bidPlayer[1] || bidNumber <= bidPlayer[2] || bidNumber <= bidPlayer[3]) {
                    bidNumber = -1;
                }
            }
            else {
                // Baloot sends the raw value, including -1 from a pass.
                bidNumber = iBidToComfirm;

            }

            isBidConfirmed = true;

            Log.w("Sending BID Message for others players " + iBidToComfirm, 4);

            // i1 carries the bid, PlayerSender and i2 both carry the user id, and s1 carries the
            // current trump.
            Network.SendMsg(new MessageStruct() { RoomId = ProfileManager.room_id, Dest = "S", CodeMsg = "BPC", PlayerSender = currentuserId, PlayerTarget = -99, i1 = bidNumber, i2 = currentuserId, s1 = GameManager.Instance.Tarneeb });


        }
        private void BidAnimationStart()
    {
    }




    public void BidShow(bool b)
    {
        // The static isVisible mirrors the panel state, and both branches pass the same flag to
        // PanelAnimator.
        isVisible = b;
        if (isVisible)
            PanelAnimator.ShowPanel(GO_BidPanel, b);
        else
           PanelAnimator.ShowPanel(GO_BidPanel, b);

    }

}
}

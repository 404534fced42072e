using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using net.galvevel;

public class LeekhaGift : MonoBehaviour
{
    /// <summary>
    /// Set by the last instance to wake; the static flags are shared by all instances.
    /// </summary>
    public static LeekhaGift Instance;
    public static bool isVisible = false;

    public static bool isGiftConfirmed = false;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The local player's turn to give three cards: the panel shows until he confirms them
    /// (OK button) or the room gives them for him.
    /// </summary>
    public void giftChoiceBegin()
    {
        isGiftConfirmed = false;
        isVisible = true;
        GameObject panel = transform.Find("GiftPanel").gameObject;
        panel.transform.Find("Text").gameObject.GetComponent<Text>().text = I18n.Translate("ChooseThreeCards");
        PanelAnimator.ShowPanel(panel, true);
    }

    /// <summary>
    /// Sends the three cards selected in the local player's hand (BPC s1..s3), once. Once
    /// confirmed, a call only hides the panel.
    /// </summary>
    public void giftChoiceEnd()
    {
        if (isGiftConfirmed)
        {
            Show(false);
            return;
        }
        if (!isVisible)
        {
            return;
        }

        PlayerHand hand = PlayerHand.Instance[3];
        List<string> gifts = new List<string>();
        for (int i = 0; i < hand.hand.Count; i++)
        {
            if (hand.hand[i].isSelectedCard)
            {
                gifts.Add(hand.hand[i].cardCod);
            }
        }
        if (gifts.Count != 3)
        {
            Overlay.Show(I18n.Translate("ChooseThreeCards"), 3);
            return;
        }

        isGiftConfirmed = true;
        Show(false);
        Log.w("Sending gift " + gifts[0] + " " + gifts[1] + " " + gifts[2], 4);
        Network.SendMsg(new MessageStruct() { RoomId = ProfileManager.room_id, Dest = "S", CodeMsg = "BPC", PlayerSender = hand.userId, PlayerTarget = -99, s1 = gifts[0], s2 = gifts[1], s3 = gifts[2] });
    }

    /// <summary>
    /// The cards given to the local player wait in the depot (this object): they go into his
    /// hand. Returns their codes, "card:card:card:".
    /// </summary>
    public string passGiftFromDepotToPlayer()
    {
        List<CardManager> depot = new List<CardManager>();
        for (int i = 0; i < Deck.Instance.cardInfo.Count; i++)
        {
            if (Deck.Instance.cardInfo[i].transform.parent == transform)
            {
                depot.Add(Deck.Instance.cardInfo[i]);
            }
        }

        string s = "";
        for (int i = 0; i < depot.Count; i++)
        {
            PlayerHand.Instance[3].TakeCard(depot[i], i * 0.2f);
            s += depot[i].cardCod + QE.CHX_2PTS;
        }
        return s;
    }

    void Show(bool b)
    {
        isVisible = b;
        PanelAnimator.ShowPanel(transform.Find("GiftPanel").gameObject, b);
    }
}

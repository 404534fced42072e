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

    public void giftChoiceBegin()
    {
    }

    public void giftChoiceEnd()
    {

    }

    public string passGiftFromDepotToPlayer()
    {
        return "";
     }
}

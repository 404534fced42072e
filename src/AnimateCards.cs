/*
 * Loops a fan animation over a set of UI cards: each cycle snaps them to this object's origin,
 * waits 0.3 s, then tweens them into a tilted arc and rests a few seconds. Start reads the card
 * size from the first card and launches the endless Animate coroutine. HandArrange derives each
 * card's position and tilt from its index and the card count, and hands them to LeanTween.
 */
using System.Collections;
using UnityEngine;

public class AnimateCards : MonoBehaviour
{
    public GameObject[] hand;
    float width = 40;
    float height = 60;

    public float DelayMin = 5;
    float OffesetX = -200;
    public net.galvevel.GameCode typeGame;
    int[] Score400 = { 27,14,10};

    void Start()
    {
        RectTransform rectTransform = (RectTransform)hand[0].transform;
        width = rectTransform.rect.width;
        height = rectTransform.rect.height;
        if (typeGame == net.galvevel.GameCode.gameLeekha)
        {
            OffesetX = 0;
        }
        else if (typeGame == net.galvevel.GameCode.gameTarneeb)
        {
            OffesetX = 0;
        }
        else
        {
            OffesetX = 0;
        }

        StartCoroutine(Animate());
    }

    public IEnumerator Animate()
    {
        while(true)
        {
            HandReset();
            yield return new WaitForSeconds(0.3f);
            HandArrange();

            // Random.Range with int arguments excludes the upper bound, so with DelayMin 5 each
            // rest lasts 5 or 6 seconds.
            yield return new WaitForSeconds(DelayMin + UnityEngine.Random.Range(0, 2));
        }
    }
    public void HandReset()
    {
        foreach (var card in hand)
        {
            SetLocalPosition(card, 0, 0, 0, 0);
        }
    }
    public void HandArrange()
    {
        float space = 5f;
        LeanTweenType easeType = LeanTweenType.easeInBack;

        // Up to 7 cards sit half a card width apart; more cards share 4 card widths, e.g. 10 cards
        // of width 40 sit 16 apart.
        float offset = width * space / 10;
        if( hand.Length > 7)
            offset = width * space / hand.Length / 1.25f;

        int i = 0;
        
        int j = hand.Length;
        foreach (var card in hand)
        {
            float angle = 40.0f;
            // Tilt spreads 1.4 × 40 degrees evenly around zero: for 5 cards the outer ones get
            // -22.4 and 22.4.
            float angle1 = 1.4f * ((angle / hand.Length) * (i + 0.5f) - angle / 2);
            float xxx = width * space + (hand.Length - 1) * offset;
            // Centres the row: xx runs from -(n-1)*offset/2 to +(n-1)*offset/2, e.g. -40 to 40 for
            // 5 cards 20 apart.
            float xx = (width * space - xxx) / 2 + i * offset;
            float yy = 10;

            float zDepth = i + 50 + gameObject.transform.position.z;
            // Also zeroes local position, so each move tween starts from the parent's pivot.
            ResetRotation(card);

            xx = xx - OffesetX;
            yy -= 19;
            xx *= hand.Length == 13 ? 1.2f : 1f;
            angle1 *= hand.Length == 13 ? 1.2f : 1f;

            SetLocalPosition(card, xx, yy, zDepth, 1f, easeType);
            SetRotation(card, -angle1, 1f);
            i++;
        }
    }
    void AnimateScore()
    {
        if (typeGame != net.galvevel.GameCode.gameLeekha)
            return;
        for (int i = 0; i < 3; i++)
        {
            string text = "+ " + Score400[i];
            RectTransform rectTransform = (RectTransform)hand[i].transform;
            net.galvevel.Log.w("AnimateScore " + text + " x=" + rectTransform.position.x.ToString() + "  y=" + rectTransform.position.y.ToString(), 2);

            net.galvevel.Overlay.Show(text, UnityEngine.Random.Range(1,8), 1, 2, 40, 3, 220f, true);
        }
    }
    public void ResetRotation(GameObject go)
    {
        RectTransform rectTransform = (RectTransform)go.transform;
        
        rectTransform.localRotation = Quaternion.identity;
        rectTransform.localPosition = Vector3.zero; 
    }
    public void SetLocalPosition(GameObject go, float x, float y, float z, float Delay, LeanTweenType ease = LeanTweenType.easeInBack)
    {
        Vector3 localPosition = new Vector3(x, y, z);
        // LeanTween.move works in world space, so the local target is converted through this
        // object's transform first.
        Vector3 worldPosition = transform.TransformPoint(localPosition);

        LeanTween.move(go, worldPosition, Delay).setEase(ease);
    }
    public void SetRotation(GameObject go, float angle, float Delay = 1)
    {
        LeanTween.rotate(go.GetComponent<RectTransform>(), angle, Delay).setEase(LeanTweenType.easeOutQuad);
    }
}

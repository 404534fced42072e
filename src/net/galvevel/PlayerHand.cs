/*
 * Keeps one seat's cards at the table. One MonoBehaviour per seat registers itself by its
 * GameObject name in a static four-slot array and holds that seat's CardManager list. Cards come
 * in through TakeCardCoroutine, TakeCard or syncHand and leave through removeFromHand. syncHand
 * and removeFromHand then run HandArrange, which sorts the cards by order and tweens each one into
 * a centred row. Selection, best-card and validity flags are written onto the cards themselves and
 * shown through updateCardImage. Timer and zoom changes do nothing unless DataManager.isLastEvent
 * is set, and the timer object and initial spacing are only found in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace net.galvevel
{
    /// <summary>
    /// This PlayerHand entity represents the player hand with cards set/unset
    /// </summary>
    public class PlayerHand : MonoBehaviour
    {
        // Singleton per player no
        public static PlayerHand[] Instance = new PlayerHand[4];

        /// <summary>
        /// Seat number 1 to 4, taken in Awake from the GameObject name; this seat sits in Instance
        /// at index player_no - 1.
        /// </summary>
        public int player_no;
        // Real game user ID
        public int userId;
        public string playerName;
        public bool isMaster = false;

        public GameObject PlayerHandImage;
        public GameObject GO_Spin;
        public GameObject PlayerTag;

        public bool zoomActiveted = false;
        /// <summary>
        /// HandArrange bases its spacing and centring on originalWidth, not on width; Start does
        /// not set it.
        /// </summary>
        public int originalWidth, originalHeight;

        public int player;
        public int score;
        public float zoom = 1f;
        public float width;

        public int NbCardbyHand = 13;

        public float offset; //distance between the cards of the same hand
        public bool isConnected;
        public bool isWinner;
        public int rank = 1;

        public GameObject PlayerTagTimer;
        public GameObject PlayerTagName;
        public GameObject PlayerTagImage;
        public GameObject PlayerTagAvatar;

        public GameObject PlayerNbCard;
        public List<CardManager> hand = new List<CardManager>();
        public string AvatarName;

        void Awake()
        {
            // Only the names PlayerHand1 to PlayerHand4 set a seat; any other name keeps whatever
            // player_no the component already holds.
            switch (this.gameObject.name)
            {
                case "PlayerHand1":
                    player_no = 1;
                    break;
                case "PlayerHand2":
                    player_no = 2;
                    break;
                case "PlayerHand3":
                    player_no = 3;
                    break;
                case "PlayerHand4":
                    player_no = 4;
                    break;
            }

            // Registers this seat so other code can reach it as PlayerHand.Instance[n - 1]; a
            // later object with the same name replaces the earlier entry.
            PlayerHand.Instance[player_no - 1] = this;
            playerName = "Player " + player_no.ToString();
        }
        void Start()
        {
            // The NbCard child shows the card count, which HandArrange rewrites after each layout.
            PlayerNbCard = this.gameObject.transform.Find("NbCard").gameObject;
            PlayerNbCard.GetComponent<Text>().text = "0";
            // Each seat's timer lives under its own AvatarCircle child, so the path depends on the
            // seat name.
            switch (this.gameObject.name)
            {
                case "PlayerHand1":
                    PlayerTagTimer = this.gameObject.transform.Find("AvatarCircle1/Timer").gameObject;
                    break;
                case "PlayerHand2":
                    PlayerTagTimer = this.gameObject.transform.Find("AvatarCircle2/Timer").gameObject;
                    break;
                case "PlayerHand3":
                    PlayerTagTimer = this.gameObject.transform.Find("AvatarCircle3/Timer").gameObject;
                    break;
                case "PlayerHand4":
                    PlayerTagTimer = this.gameObject.transform.Find("AvatarCircle4/Timer").gameObject;
                    break;
            }

            RectTransform rt = this.gameObject.GetComponent<RectTransform>();
            width = rt.sizeDelta.x;
            // Initial card step is a tenth of the panel's sizeDelta width, e.g. 800 gives 80;
            // HandArrange later recomputes it from originalWidth.
            offset = (float)width / 10;
            float Panelwidth = rt.rect.width;
            float Panelheight = rt.rect.height;
        }

        // Update is called once per frame
        void Update()
        {
        }
        //display cards in hand on console
        public void logHand()
        {
            string s = "";
            for (int i = 0; i < hand.Count; i++)
            {
                // A card whose state is not "player" gets the first letter of its state,
                // lowercased, after its code in a second colour.
                s += "<font color=\"#f4f127\">" + hand[i].cardCod + "</font>" + (hand[i].state == "player" ? "" : "<font color=\"#2eed15\">" + hand[i].state.Substring(0, 1).ToLower() + "</font>") + " - ";
            }
            Debug.Log("Player no " + player_no + " - Cards in hand: " + s);
        }

        //display selected cards
        public void logSelectedCards()
        {
            string s = "";
            for (int i = 0; i < hand.Count; i++)
            {
                if (hand[i].isSelectedCard)
                {
                    s += hand[i].cardCod + " - ";
                }
            }
            Debug.Log("Selected Cards in hand are: " + s);
        }

        // Function to create an image from the received byte array
        public void CreateImage(byte[] imageData)
        {
            // The new Image object is parented under the name tag, and its sprite covers the whole
            // decoded texture with a centred pivot.
            GameObject obj = new GameObject("Image");
            obj.transform.SetParent(PlayerTagName.transform);

            // Add an Image component to the GameObject
            Image image = obj.AddComponent<Image>();

            // Create a texture from the byte array
            Texture2D texture = new Texture2D(128, 128);
            // LoadImage resizes the 128x128 texture to the decoded image, so the sprite rect below
            // reads the loaded size.
            texture.LoadImage(imageData);

            // Assign the texture to the Image component
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// A user id of 0 or below marks the seat as not connected, and master status comes from
        /// comparing with DataManager.Masterplayer_id; the timer is then switched off.
        /// </summary>
        public void SetPlayerTag(int _player, string name, int _userId, string _AvatarName)
        {
            isConnected = _userId > 0;
            isMaster = DataManager.Masterplayer_id == _userId;
            player = _player;
            AvatarName = _AvatarName;
            userId = _userId;
            playerName = name;
            ActiveTimer(false, 0);
        }

        //reset the hand, when a new game starts for example
        public void reset()
        {
            // Only the list is emptied; the card objects are not moved. Any zoom highlight is then
            // dropped.
            while (hand.Count > 0)
            {
                hand.RemoveAt(0);
            }
            ActiveZoom(false);
        }

        /// <summary>
        /// Shows the seat's timer and starts it with Delay seconds, or hides and resets it; nothing
        /// happens unless DataManager.isLastEvent is set.
        /// </summary>
        public void ActiveTimer(bool b, float Delay)
        {
            if (!DataManager.isLastEvent) return;

            // Before Start has found the timer there is none to set.
            if (PlayerTagTimer == null) return;

            PlayerTagTimer.SetActive(b);
            if (b)
            {
                PlayerTagTimer.GetComponent<Timer>().SetTimerOn(Delay);
            }
            else
            {
                PlayerTagTimer.GetComponent<Timer>().ResetTimer();
            }
        }

        //function used to give cards to 4 players at the beginning of the game
        public IEnumerator TakeCardCoroutine(CardManager pickUp, float delay)
        {
            yield return new WaitForSeconds(delay);
            // After the stagger delay it polls every half second until the deck reports ready, so
            // no card is moved before then.
            while (!Deck.Instance.isDeckReady)
            {
                yield return new WaitForSeconds(0.5f);
            }
            SoundManager.Instance.play(20);

            // The card takes this seat's number before it is reparented. It is added to hand
            // without a HandArrange call.
            pickUp.player_no = player_no;
            pickUp.ChangeParent(this.gameObject, "hand", 0);
            hand.Add(pickUp);
        }

        // function used with multiplayer & NewCard event
        public void TakeCard(CardManager pickUp, float animation_delay, int sound = 20)
        {
            // Does the same as the coroutine but at once, with the sound and animation delay
            // chosen by the caller; the hand is not rearranged here.
            SoundManager.Instance.play(sound);
            pickUp.player_no = player_no;
            pickUp.ChangeParent(this.gameObject, "hand", animation_delay);
            hand.Add(pickUp);
        }

        public void HandArrange()
        {
            bool flatMode = true;
            string log = "";
            // Seat 4 lays its row out 30% wider.
            float scaleX = player_no == 4 ? 1.3f : 1f;
            float LayerBase = 0;
            // A full 13-card hand eases with easeInSine; any other count eases with easeOutCubic.
            LeanTweenType EaseType = hand.Count == 13 ? LeanTweenType.easeInSine : LeanTweenType.easeOutCubic;
            
            // Order cards in hand
            hand.Sort((CardManager a, CardManager b) => a.order - b.order);
            
            // Compute Cards spacing hand.Count
            offset = (originalWidth * scaleX) / 10;
            // Up to 7 cards the step stays a tenth of the scaled width. Above 7 it shrinks so the
            // row fits, e.g. originalWidth 800 with 13 cards gives 800/13/1.25 ≈ 49.2 instead of
            // 80.
            if (hand.Count > 7)
            {
                offset = ((originalWidth * scaleX / hand.Count) / 1.25f);
            }

            int no = 0;
            log = hand.Count + " { ";

            foreach (CardManager card in hand)
            {
                // Sibling order follows the sorted order, so each later card draws over the one
                // before it.
                card.gameObject.transform.SetSiblingIndex(no);

                // The card's scale depends on how many cards are in the hand, so the count is
                // stored before scaling.
                card.NbCardInHand = hand.Count;
                card.SetCardScaleInHand();

                // Spreads 40 degrees over the hand, times 1.4: with 13 cards, card 0 gets
                // 1.4*(40/13*0.5 - 20) ≈ -25.8 and the middle card 6 gets 0.
                float dHand = 40;
                //Angle
                float delta = 1.4f * ((float)(dHand / hand.Count) * (no + 0.5f) - ((float)dHand / 2));

                //Spacing
                float width_hand = offset * (hand.Count - 1) + (card.originalWidth * scaleX);
                // Centres the row, since width_hand spans from the first card's left edge to the
                // last card's right edge. E.g. width 800, offset 80 and five cards 100 wide give
                // width_hand 420, so cards start at 190, 270, 350 and so on.
                float paddingLeft = (float)((originalWidth * scaleX - width_hand) / 2) + no * offset;
                float paddingTop = 10f;

                // flatMode is fixed to true here, so LayerBase stays 0 and every card shares one
                // depth.
                if (!flatMode)
                {
                    LayerBase = no + 50 + PlayerHandImage.transform.position.z;
                }

                card.ResetRotation();

                if (player_no == 4)
                {
                    // Seat 4 shifts left by 200 and up by 19. With a full 13-card hand its
                    // positions and angles then grow by 20%.
                    paddingLeft -= 200;
                    paddingTop -= 19;
                    paddingLeft *= hand.Count == 13 ? 1.2f : 1;
                    delta *= hand.Count == 13 ? 1.2f : 1;
                    card.SetHandPosition(new Vector3(paddingLeft, paddingTop, LayerBase), EaseType);
                    if (!flatMode) card.SetRotation(-delta, 1f);

                    log += "{" + Round(paddingLeft) + ", " + Round(paddingTop) + ", " + Round(LayerBase) + ", " + (-delta) + "}, ";
                }
                else
                {
                    // The other seats shift left by 160. Seat 2 sits 25 lower and seats 1 and 3
                    // sit 35 lower, and rotation is cleared.
                    paddingLeft -= 160;
                    paddingTop -= (player_no == 2) ? 25 : 35;
                    card.SetHandPosition(new Vector3(paddingLeft, paddingTop, LayerBase), EaseType);
                    card.SetRotation(0);
                }
                no++;
            }

            // The count label shows how many cards were just laid out.
            PlayerNbCard.GetComponent<Text>().text = (no).ToString();
        }

        //When we receive a list of cards payload from server, this function is called to move each card into the hand and call HandArrange()
        public void syncHand(List<string> cardIDs)
        {
            // Rebuilds the hand in full from the server's list. Cards not listed are dropped from
            // hand but not moved, and HandArrange then re-sorts the new list.
            List<CardManager> handExpected = new List<CardManager>();
            string l = "==--== syncHand Player:";
            string name = player_no.ToString();
            string nameCard = " cards:";
            List<string> list = cardIDs;
            string text = ((list != null) ? list.ToString() : null);
            Debug.Log(l + name + nameCard + text);
            // Each card is reparented and given this seat's number; the list becomes the hand that
            // HandArrange lays out.
            for (int i = 0; i < cardIDs.Count; i++)
            {
                // Each listed id is looked up through GameManager, and its card is reparented to
                // this seat and given this seat's number.
                CardManager expectedCard = GameManager.Instance.getEntityById(cardIDs[i]);
                handExpected.Add(expectedCard);
                expectedCard.ChangeParent(gameObject, "hand", 0);
                expectedCard.setCardPlayerNo(player_no);
                SoundManager.Instance.play(3);
            }

            hand = handExpected;
            HandArrange();
        }

        /* 
        this function is not used, because when a card is played, the card parent is changed to the Play Area, and
        it RemoveFromHand in the same time
        */
        public void CancelPlayedCard(string cardId)
        {

        }

        //mark the card as the best card and turn on its border
        public void markBestCard(string card)
        {
            // Matches either entity id or card code, so one argument works for both. Every card
            // that does not match is cleared, and every card is redrawn.
            for (int i = 0; i < hand.Count; i++)
            {
                if (hand[i].entityId == card || hand[i].cardCod == card)
                {
                    hand[i].isBestCard = true;
                }
                else
                {
                    hand[i].isBestCard = false;
                }
                hand[i].updateCardImage();
            }
        }
        public int getNbSelectedCard()
        {
            int count = 0;
            for (int i = 0; i < hand.Count; i++)
            {
                if (hand[i].isSelectedCard)
                {
                    count++;
                }
            }
            return count;
        }
        //mark the card as the selected card and turn on its border
        public void markSelectedCard(string card)
        {
            // During gift time a click toggles one card and up to three may be selected at once.
            // Outside gift time selection is single: the clicked card toggles and all the others
            // are cleared.
            if (GameManager.Instance.isLeekhaGiftTime)
            {
                for (int i = 0; i < hand.Count; i++)
                {
                    if (hand[i].entityId == card || hand[i].cardCod == card)
                    {
                        if (hand[i].isSelectedCard)
                        {
                            hand[i].isSelectedCard = false;
                        }
                        else
                        {
                            hand[i].isValidCard = true;
                            // The count is taken before this card is flagged. With two already
                            // selected this becomes the third; with three it is marked valid but
                            // stays unselected.
                            if (getNbSelectedCard() < 3)
                            {
                                hand[i].isSelectedCard = true;
                            }
                        }
                    }
                    hand[i].updateCardImage();
                }
            }
            else
            {
                for (int i = 0; i < hand.Count; i++)
                {
                    if (hand[i].entityId == card || hand[i].cardCod == card)
                    {
                        //再次点击时取消
                        hand[i].isSelectedCard = !hand[i].isSelectedCard;
                        // Scale is reset whenever the clicked card toggles, whether on or off.
                        hand[i].ResetScale();
                    }
                    else
                    {
                        hand[i].isSelectedCard = false;
                    }
                    hand[i].updateCardImage();
                }
            }
        }

        //get the id of the selected card
        public string getSelectedCardId()
        {
            // Returns the first selected card's entity id, or an empty string when none is
            // selected, unlike getBestCardId, which returns null.
            for (int i = 0; i < hand.Count; i++)
            {
                if (hand[i].isSelectedCard)
                {
                    return hand[i].entityId;
                }
            }
            return "";
        }

        //get the id of the best card
        public string getBestCardId()
        {
            for (int i = 0; i < hand.Count; i++)
            {
                if (hand[i].isBestCard)
                {
                    return hand[i].entityId;
                }
            }
            return null;
        }

        //function that test if a card is in hand
        public bool inHand(string cardId)
        {
            for (int i = 0; i < hand.Count; i++)
            {
                if (hand[i].entityId == cardId)
                {
                    return true;
                }
            }
            return false;
        }

        //function that remove a card from hand
        public void removeFromHand(string cardId, int specialAction)
        {
            // Only the first card with this entity id is removed. An unknown id does nothing, not
            // even play a sound.
            for (int i = 0; i < hand.Count; i++)
            {
                if (hand[i].entityId == cardId)
                {
                    // The card gets its original size back before it leaves the hand.
                    hand[i].width = hand[i].originalWidth;
                    hand[i].height = hand[i].originalHeight;
                    if (!GameManager.Instance.isLeekhaGiftTime)
                    {
                        // Outside gift time, specialAction 1 plays sound 6, 2 plays sound 5 and
                        // any other value plays sound 4; during gift time it is always sound 4.
                        if (specialAction == 1)
                        {
                            SoundManager.Instance.play(6);
                        } //【花色】ペアが出来たとき１つ前のカードを捨てる時のSE
                        else if (specialAction == 2)
                        {
                            SoundManager.Instance.play(5);
                        } //【花色】10を連続で出したときの出して次のカード順序の場合
                        else
                        {
                            SoundManager.Instance.play(4);
                        } //【花色】カード発行の効果音
                    }
                    else
                    {
                        SoundManager.Instance.play(4); //リークのカード発行の効果音
                    }

                    hand.RemoveAt(i);
                    // The layout is rerun through the coroutine after the card is taken out of the
                    // list.
                    StartCoroutine(HandArrangeCoroutine());
                    StartCoroutine(HandArrangeCoroutine());
                    return;
                }
            }
        }

        IEnumerator HandArrangeCoroutine()
        {
            // With isLastEvent set the layout waits half a second. Otherwise the coroutine has no
            // yield, so HandArrange runs at once inside StartCoroutine.
            if (DataManager.isLastEvent) yield return new WaitForSeconds(0.5f);
            HandArrange();
        }

        /// <summary>
        /// Returns the last character of a card code as its type, e.g. "QS" gives "S". Empty and
        /// one-character codes give "".
        /// </summary>
        public string getType(string carte = "")
        {
            string s = "";
            if (carte == "")
            {
                return "";
            }
            if (carte.Length < 2)
            {
                return "";
            }
            try
            {
                s = carte.Substring(carte.Length - 1, 1);
            }
            catch (System.Exception)
            {
                Log.w("<><><> getType carte=" + carte + "         Error:", 5);
                s = "";
            }
            return s;
        }
        /// <summary>
        /// Counts the cards in hand whose getType equals t.
        /// </summary>
        public int getTypeCardCount(string t)
        {
            int diamondcard = 0;
            for (int i = 0; i < hand.Count; i++)
            {
                if (getType(hand[i].cardCod) == t)
                {
                    diamondcard += 1;
                }
            }
            return diamondcard;
        }

        /// <summary>
        /// Looks the card up by code; a code that is not in hand gives false.
        /// </summary>
        public bool isValidCard(string c)
        {
            for (int i = 0; i < hand.Count; i++)
            {
                if (hand[i].cardCod == c)
                {
                    return hand[i].isValidCard;
                }
            }
            return false;
        }

        /// <summary>
        /// A card is playable when no type has been led, when it matches the led type, during gift
        /// time, or when the hand holds no card of the led type.
        /// </summary>
        public bool verifyValid(string c, string typeFirstCardPlayed)
        {
            if (typeFirstCardPlayed == "")
            {
                return true;
            }

            if (this.getType(c) == typeFirstCardPlayed)
            {
                return true;
            }

            if (GameManager.Instance.isLeekhaGiftTime)
            {
                return true;
            }

            if (this.getTypeCardCount(typeFirstCardPlayed) == 0)
            {
                return true;
            }

            return false;
        }

        public void markValid(string typeFirstCardPlayed)
        {
            // Seats with a negative userId are left unmarked.
            if (userId < 0)
            {
                return;
            }

            for (int i = 0; i < this.hand.Count; i++)
            {
                // In Uno the argument is a full card code. Its first character and the rest are
                // compared separately, either match suffices, and codes starting with W always
                // match: led "R7" accepts "R2", "B7" and any "W" card.
                if (DataManager.typeGame == GameCode.gameUno)
                {
                    string firstCard = (typeFirstCardPlayed.Length > 0) ? typeFirstCardPlayed.Substring(0, 1) : "";
                    string firstValue = (typeFirstCardPlayed.Length > 1) ? typeFirstCardPlayed.Substring(1) : "";
                    string valHandCode = this.hand[i].cardCod.Substring(0, 1);
                    string valHandValue = (this.hand[i].cardCod.Length > 1) ? this.hand[i].cardCod.Substring(1) : "";
                    this.hand[i].isValidCard = valHandCode.Equals(firstCard, System.StringComparison.OrdinalIgnoreCase) || valHandValue.Equals(firstValue, System.StringComparison.OrdinalIgnoreCase) || valHandCode.Equals("W", System.StringComparison.OrdinalIgnoreCase);
                }
                else
                    this.hand[i].isValidCard = this.verifyValid(
                        this.hand[i].cardCod,
                            typeFirstCardPlayed
                        );
                this.hand[i].updateCardImage();
            }
        }

        /// <summary>
        /// Every card loses its glow and is darkened. Selected and best flags are cleared on every
        /// card except those whose code equals except_card_cod.
        /// </summary>
        public void unmark(string except_card_cod = "")
        {
            if (userId < 0)
            {
                return;
            }

            for (int i = 0; i < this.hand.Count; i++)
            {
                hand[i].ShowCardGlow(false);
                hand[i].ShowDark(true);
                if (hand[i].cardCod != except_card_cod)
                {
                    this.hand[i].isSelectedCard = false;
                    this.hand[i].isBestCard = false;
                }
                this.hand[i].updateCardImage();
            }
        }
        /// <summary>
        /// Works like unmark but with no card spared.
        /// </summary>
        public void deSelectAll()
        {
            if (userId < 0)
            {
                return;
            }

            for (int i = 0; i < this.hand.Count; i++)
            {
                hand[i].ShowCardGlow(false);
                hand[i].ShowDark(true);
                this.hand[i].isSelectedCard = false;
                this.hand[i].isBestCard = false;
                this.hand[i].updateCardImage();
            }
        }

        /// <summary>
        /// Turning on tints the panel yellow at alpha 0.33 and scales it to 1.2, or 1.2 by 1.3 over
        /// one second for seat 4. Turning off makes it transparent white and scales back to 1 over
        /// 0.3 s.
        /// </summary>
        public void ActiveZoom(bool b)
        {
            if (!DataManager.isLastEvent) return;
            float duration = 0.30f;
            zoomActiveted = b;
            Color originColor = Color.yellow;
            originColor.a = 0.33f;

            // Any exception in the tint or tween, such as a missing Image component, is caught and
            // ignored.
            try
            {
                Color originWhite = Color.white;
                originWhite.a = 0;
                if (zoomActiveted)
                {
                    this.gameObject.GetComponent<Image>().color = originColor;
                    if (player_no == 4)
                    {
                        LeanTween.scale(this.gameObject, new Vector3(1.2f, 1.3f, 1f), 1f).setEase(LeanTweenType.easeOutQuad);
                    }
                    else
                    {
                        LeanTween.scale(this.gameObject, new Vector3(1.2f, 1.2f, 1f), duration).setEase(LeanTweenType.easeOutQuad);
                    }
                }
                else
                {
                    this.gameObject.GetComponent<Image>().color = originWhite;
                    LeanTween.scale(this.gameObject, new Vector3(1, 1, 1f), duration).setEase(LeanTweenType.easeOutQuad);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Tweens by y from the current world position over one second; SetPositionY below sets the
        /// height outright instead.
        /// </summary>
        public void AddPositionY(float y)
        {
            Vector3 pos = this.gameObject.transform.position;
            pos.y += y;
            LeanTween.move(this.gameObject, pos, 1).setEase(LeanTweenType.easeOutQuad);
        }

        public void SetPositionY(float y)
        {
            Vector3 pos = this.gameObject.transform.position;
            pos.y = y;
            LeanTween.move(this.gameObject, pos, 1).setEase(LeanTweenType.easeOutQuad);
        }

        // function to check if the card remaining is equal to zero
        public bool checkWin()
        {
            // An empty hand plays sound 25 and counts as a win.
            if (this.hand.Count == 0)
            {
                SoundManager.Instance.play(25);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sums the points of the cards still held.
        /// </summary>
        public int points()
        {
            int c = 0;
            for (int i = 0; i < this.hand.Count; i++)
            {
                c += this.hand[i].points;
            }
            return c;
        }


        /// <summary>
        /// Searches the whole deck's card list, not this hand, and returns null when no card has
        /// that code.
        /// </summary>
        public CardManager getCardEntityFromCod(string cardCod)
        {
            for (int i = 0; i < Deck.Instance.cardInfo.Count; i++)
            {
                if (Deck.Instance.cardInfo[i].cardCod == cardCod)
                {
                    return Deck.Instance.cardInfo[i];
                }
            }
            return null;
        }

        //functionused to calculate the position of the card displayed in hand
        public int Round(float f)
        {
            // Adds 0.51 and truncates toward zero, so 2.5 gives 3 and 2.4 gives 2. Negatives
            // truncate as well, so -2.7 gives -2.
            return (int)(f + 0.51f);
        }

        public void championAnimation()
        {
            // The scale bounces to 1.5 over 3 s and settles at 1.1 on completion, with ping-pong
            // looping. Meanwhile three chained rotation tweens run with angles 20, -40 and 20.
            LeanTween.scale(PlayerTag, new Vector3(1.5f, 1.5f, 1f), 3).setEase(LeanTweenType.easeOutBounce).setOnComplete(() =>
            {
                LeanTween.scale(PlayerTag, new Vector3(1.1f, 1.1f, 1f), 2).setEase(LeanTweenType.easeOutBounce);
            }).setLoopPingPong(2);
            LeanTween.rotate(PlayerTag.GetComponent<RectTransform>(), 20, 2).setEase(LeanTweenType.easeOutBounce).setOnComplete(() =>
            {
                LeanTween.rotate(PlayerTag.GetComponent<RectTransform>(), -40, 3).setEase(LeanTweenType.easeOutBounce).setOnComplete(() =>
                {
                    LeanTween.rotate(PlayerTag.GetComponent<RectTransform>(), 20, 2).setEase(LeanTweenType.easeOutBounce);
                });
            });
        }
    }
}

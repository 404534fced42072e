/*
 * Runs the in-game messaging bar. The local player sends canned text messages, emoji and free chat
 * to any of the three other seats, and messages received between players are played out across the
 * screen. The text, emoji and chat bars each slide in from one screen width to the left when
 * opened. A long scale tween then serves as a display timer that closes the text and emoji bars by
 * itself. PlayerDirection holds the chosen recipients; each Send method hides every bar and sends
 * one room message per selected seat, while the Play methods turn server user ids into tag indices
 * through GameManager and animate with Overlay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;   
using UnityEngine.Analytics;
using TMPro;

namespace net.galvevel
{

public class MenuBar : MonoBehaviour {

    public static MenuBar Instance;
    /// <summary>
    /// One tag per seat, indexed by the seat number minus one; received messages fly between these
    /// positions.
    /// </summary>
    [SerializeField] GameObject[]   GO_PlayersTag; 
    /// <summary>
    /// Recipient buttons for seats 1 to 3, repeated on each bar; all three sets are recoloured
    /// together.
    /// </summary>
    [SerializeField] GameObject[]   GO_PlayersDirectionButton; 
    [SerializeField] GameObject[]   GO_PlayersDirectionEmoj; 
    [SerializeField] GameObject[]   GO_PlayersDirectionChat; 

    /// <summary>
    /// Indexed by emoji number minus one, in step with GO_EmojParticlesPrefab and EmojSound.
    /// </summary>
    [SerializeField] GameObject[]   GO_AnimatedPrefab; 
    [SerializeField] GameObject[]   GO_EmojParticlesPrefab; 

    [SerializeField] InputField      GO_InputChat;
    /// <summary>
    /// Recipient flags for the three other seats, index 0 to 2; every Send method sends to each
    /// seat whose flag is true.
    /// </summary>
    bool[]  PlayerDirection = new bool[3];

    GameObject      GO_MenuBar;
    GameObject      GO_TextMessagesBar;
    GameObject      GO_EmojMessagesBar;
    GameObject      GO_ChatBar;

    /// <summary>
    /// Resting positions recorded in Start; each opening slides a bar back to one of these.
    /// </summary>
    Vector3         ChatBarV3;
    Vector3         TextMessagesBarV3;
    Vector3         EmojMessagesBarV3;

    /// <summary>
    /// Read by the timer callbacks, so a bar closed by hand is not closed a second time when its
    /// timer ends.
    /// </summary>
    bool            isTextMessagesBarVisible;
    bool            isEmojMessagesBarVisible;
    bool            isChatBarVisible;

    GameObject      Canvas;
    
    /// <summary>
    /// Sound index for each emoji, read at MsgNo minus one.
    /// </summary>
    int[]      EmojSound =  new int[] {37,43,44,42,47,41,34,35,36}; 


	private void Awake ()
    {
        Instance = this;
        Canvas = GameObject.Find("Canvas");
        GO_MenuBar = gameObject;
	}

    void Start()
    {        
        // The bars are looked up as direct children of this object, so these names must match the
        // hierarchy.
        GO_TextMessagesBar = GO_MenuBar.transform.Find("TextMessagesBar").gameObject;
        GO_ChatBar = GO_MenuBar.transform.Find("ChatPanel").gameObject;
        GO_EmojMessagesBar = GO_MenuBar.transform.Find("EmojMessagesBar").gameObject;

         TextMessagesBarV3 =  GO_TextMessagesBar.transform.position;
         ChatBarV3         =  GO_ChatBar.transform.position;
         EmojMessagesBarV3 =  GO_EmojMessagesBar.transform.position;

        // Applies the starting flags (all false), so every bar begins hidden.
        ShowBarButtonChat(isChatBarVisible);
        ShowBarButtonMsg(isTextMessagesBarVisible); 
        ShowBarButtonEmoj(isEmojMessagesBarVisible);
        // Toggles seat 2 on, so the second player is the first recipient.
        onDirectionButtonClicked(2);
    }


    //================== onMenuBarButtonMsgClicked
    public void onMenuBarButtonMsgClicked()
    {
       ShowBarButtonMsg(true);       
    }

    //================== onMenuBarButtonEmojClicked
    public void onMenuBarButtonEmojClicked()
    {
       ShowBarButtonEmoj(true);       
    }

    /// <summary>
    /// p is a seat number from 1 to 3. Example: with only seat 2 on, clicking 2 clears every flag,
    /// and the recursive call toggles seat 2 back on. At least one recipient always stays selected.
    /// </summary>
    public void onDirectionButtonClicked(int p=2)
    {
        PlayerDirection[p-1] = !(PlayerDirection[p-1]);
        GO_PlayersDirectionButton[p-1].GetComponent<Image>().color = (PlayerDirection[p - 1]) ? Color.green : Color.white;        
         GO_PlayersDirectionEmoj[p-1].GetComponent<Image>().color = (PlayerDirection[p - 1]) ? Color.green : Color.white;         
        GO_PlayersDirectionChat[p-1].GetComponent<Image>().color =  (PlayerDirection[p - 1]) ? Color.green : Color.white;
        if ((!PlayerDirection[0]) && (!PlayerDirection[1]) && (!PlayerDirection[2]) ) { onDirectionButtonClicked(2); }
    } 

    /// <summary>
    /// Opening relabels the recipient buttons with the current player names, because seats can
    /// change during a game.
    /// </summary>
    public void ShowBarButtonMsg(bool b)
    {        
         isTextMessagesBarVisible = b;      
         GO_TextMessagesBar.SetActive(isTextMessagesBarVisible); 
         SoundManager.Instance.play(22);
        if (isTextMessagesBarVisible)
        { 
            for (int ii=0; ii<3;ii++)
            {
               GameObject go =GO_PlayersDirectionButton[ii].transform.Find("Text").gameObject;
               go.GetComponent<Text>().text =  PlayerHand.Instance[ii].playerName;
            }

            // The display timer of an earlier opening is dropped; this opening starts its own.
            LeanTween.cancel(GO_TextMessagesBar);
            // Starts one screen width to the left, then slides back to its resting spot in 0.8 s.
            GO_TextMessagesBar.transform.position =   new Vector3(TextMessagesBarV3.x - Screen.width, TextMessagesBarV3.y , TextMessagesBarV3.z) ;
            LeanTween.move(GO_TextMessagesBar,                  TextMessagesBarV3, 0.8f).setEase(LeanTweenType.easeInBack)
                  .setOnComplete(() => {
                        // The 15 s scale tween works as a display timer; when it ends, the bar
                        // closes if it is still open.
                        LeanTween.scale(GO_TextMessagesBar,  new Vector3(1.1f,1.1f,1), 15f ).setEase(LeanTweenType.easeOutQuad)
                             .setOnComplete(() => 
                             {
                                 if (isTextMessagesBarVisible) { ShowBarButtonMsg(false); }
                             });
                    });
        }

    }

    /// <summary>
    /// Unlike the other two bars, chat has no earlier tween cancelled and an empty end callback, so
    /// it stays open until closed by hand.
    /// </summary>
    public void ShowBarButtonChat(bool b)
    {
        isChatBarVisible = b;            
         GO_ChatBar.SetActive(isChatBarVisible);   
         SoundManager.Instance.play(22);       
         Log.w("ShowBarButtonChat " + b.ToString() , 1);
        
        if (isChatBarVisible)
        {            
            for (int ii=0; ii<3;ii++)
            {
               GameObject go =GO_PlayersDirectionChat[ii].transform.Find("Text").gameObject;
               go.GetComponent<Text>().text =  PlayerHand.Instance[ii].playerName;
            }

            GO_ChatBar.transform.position =   new Vector3(TextMessagesBarV3.x - Screen.width, TextMessagesBarV3.y , TextMessagesBarV3.z) ;
            LeanTween.move(GO_ChatBar,                  TextMessagesBarV3, 0.8f).setEase(LeanTweenType.easeInBack)
                  .setOnComplete(() => {
                        LeanTween.scale(GO_ChatBar,  new Vector3(1.1f,1.1f,1), 15f ).setEase(LeanTweenType.easeOutQuad)
                             .setOnComplete(() => 
                             {
                             });
                    });
        }
    }

    
    /// <summary>
    /// Same pattern as the text bar, but its timer runs 30 s.
    /// </summary>
    public void ShowBarButtonEmoj(bool b)
    {        
         isEmojMessagesBarVisible = b;      
         GO_EmojMessagesBar.SetActive(isEmojMessagesBarVisible); 
          SoundManager.Instance.play(22);
        if (isEmojMessagesBarVisible)
        { 
            for (int ii=0; ii<3;ii++)
            {
               GameObject go =GO_PlayersDirectionEmoj[ii].transform.Find("Text").gameObject;
               go.GetComponent<Text>().text =  PlayerHand.Instance[ii].playerName;
            }

            LeanTween.cancel(GO_EmojMessagesBar);
            GO_EmojMessagesBar.transform.position =   new Vector3(EmojMessagesBarV3.x - Screen.width, EmojMessagesBarV3.y , EmojMessagesBarV3.z) ;
            LeanTween.move(GO_EmojMessagesBar,                  EmojMessagesBarV3, 0.8f).setEase(LeanTweenType.easeInBack)
                  .setOnComplete(() => {
                        LeanTween.scale(GO_EmojMessagesBar,  new Vector3(1.1f,1.1f,1), 30f ).setEase(LeanTweenType.easeOutQuad)
                             .setOnComplete(() => 
                             {
                                 if (isEmojMessagesBarVisible) { ShowBarButtonEmoj(false); }
                             });
                    });
        }

    }

    public void onChatBarkClicked()
    {
         ShowBarButtonChat(true); 
    }
    public void onChatBarBackClicked()
    {
         ShowBarButtonChat(false); 
    }

    public void onTextMessagesBarBackClicked()
    {
         ShowBarButtonMsg(false); 
    } 
    public void onEmojMessagesBarBackClicked()
    {
         ShowBarButtonEmoj(false); 
    } 
    /// <summary>
    /// Calls each Show method with false, so each one plays sound 22.
    /// </summary>
    public void HideBarButtons()
    { 
        ShowBarButtonChat(false);
        ShowBarButtonMsg(false);
        ShowBarButtonEmoj(false);  
    }

    /// <summary>
    /// MsgNo is sent as-is in i1; the receiver turns it into a translation key in PlayTextMessage.
    /// </summary>
    public void SendTextMessage(int MsgNo)
    {
        SoundManager.Instance.play(22);
        Analytics.CustomEvent("MessageText" + MsgNo.ToString());
		HideBarButtons();
        // Example: flags {true,false,true} send two RMT messages, to seats 1 and 3.
        // PlayerHand.Instance[3] supplies the sender's id.
        for (int ii=0; ii<3;ii++)
        {
            if (PlayerDirection[ii])
            {
                 MessageStruct Msg = new MessageStruct(); 
                 Msg.PlayerSender = PlayerHand.Instance[3].userId;				
                 Msg.PlayerTarget = PlayerHand.Instance[ii].userId;
                 Msg.i1 = MsgNo;
                 
                 Log.w("TextMessage " + MsgNo.ToString() + " From " + Msg.PlayerSender.ToString() + " To " + Msg.PlayerTarget.ToString(), 2);
                 Msg.CodeMsg = "RMT"; 
                 Msg.RoomId = ProfileManager.room_id;
                 Msg.Dest = "R"; Network.SendMsg(Msg);
            }
        }
    }

    public void ChatInputEnd()
    {
        Log.w(GO_InputChat.text, 3);
        // The input text is replaced by its fixed form first, because SendChatMessage reads the
        // text from GO_InputChat.
        string strFixed = ArabicSupport.ArabicFixer.Fix(GO_InputChat.text, true,false );
        GO_InputChat.text =strFixed;
        Log.w(GO_InputChat.text, 4);
        SendChatMessage();
        
    }
    /// <summary>
    /// Free text goes in s1 with code RMC; otherwise the same per-recipient loop as
    /// SendTextMessage.
    /// </summary>
    public void SendChatMessage()
    {
        SoundManager.Instance.play(22);
        Analytics.CustomEvent("Chat");
		HideBarButtons();
        for (int ii=0; ii<3;ii++)
        {
            if (PlayerDirection[ii])
            {
                 MessageStruct Msg = new MessageStruct(); 
                 Msg.PlayerSender = PlayerHand.Instance[3].userId;				
                 Msg.PlayerTarget = PlayerHand.Instance[ii].userId;
                
                 Msg.s1 = GO_InputChat.text;
            
                 Log.w("Chat: "+ Msg.s1 +" - From " + Msg.PlayerSender.ToString() + " To " + Msg.PlayerTarget.ToString(), 2);
                 Msg.CodeMsg = "RMC"; 
                 Msg.RoomId = ProfileManager.room_id;
                 Msg.Dest = "R"; Network.SendMsg(Msg);
            }
        }
    }

    public void PlayTextMessage(int MsgNo, int sender, int target)
    {
        // getPlayerNumber gives a 1-based seat number, turned here into a tag index. An id that
        // maps outside GO_PlayersTag drops the message without a sound.
        int iSender = GameManager.Instance.getPlayerNumber(sender)-1;
        int iTarget = GameManager.Instance.getPlayerNumber(target)-1;
        if (!IsPlayerTagIndex(iSender) || !IsPlayerTagIndex(iTarget)) { return; }

        Log.w("***** TxtMessage " + MsgNo.ToString() +  " From " + sender.ToString() + " To " + target.ToString(), 2); 
         SoundManager.Instance.play(22);
        
        // Key built with two digits, for example MsgNo 7 gives Msg07. Random.Range with ints gives
        // 3 to 7.
        Overlay.FlottingText(  I18n.Translate(string.Format("Msg{0:00}", MsgNo)),                                
                                UnityEngine.Random.Range(3, 8),
                                GO_PlayersTag[iSender].transform.position, 
                                 GO_PlayersTag[iTarget].transform.position, 40, 3);
        
    }
    public void PlayChatMessage(string Msg, int sender, int target)
    {
        int iSender = GameManager.Instance.getPlayerNumber(sender)-1;
        int iTarget = GameManager.Instance.getPlayerNumber(target)-1;
        if (!IsPlayerTagIndex(iSender) || !IsPlayerTagIndex(iTarget)) { return; }
         SoundManager.Instance.play(22);
        Log.w("***** ChatMessage " + Msg +  " From " + sender.ToString() + " To " + target.ToString(), 2); 
        Overlay.FlottingText(   Msg,   UnityEngine.Random.Range(3, 8),
                                GO_PlayersTag[iSender].transform.position, 
                                GO_PlayersTag[iTarget].transform.position,
                                 40, 5);
        
    }

    /// <summary>
    /// Emoji number travels in i1 with code RME.
    /// </summary>
    public void SendEmojMessage(int MsgNo)
    {
        SoundManager.Instance.play(22);
        Analytics.CustomEvent("MessageEmoj" + MsgNo.ToString());
		HideBarButtons();
        for (int ii=0; ii<3;ii++)
        {
            if (PlayerDirection[ii])
            {
                 MessageStruct Msg = new MessageStruct(); 
                 Msg.PlayerSender = PlayerHand.Instance[3].userId;				
                 Msg.PlayerTarget = PlayerHand.Instance[ii].userId;
                 Msg.i1 = MsgNo;
                
                 //======================================================  Emoj Message
                 Log.w("EmojMessage No " + MsgNo.ToString() + " From " + Msg.PlayerSender.ToString() + " To " + Msg.PlayerTarget.ToString(), 2);
                 Msg.CodeMsg = "RME"; 
                 Msg.RoomId = ProfileManager.room_id;
                 Msg.Dest = "R"; Network.SendMsg(Msg);
            }
        }
    }

     public void PlayEmojMessage(int MsgNo, int sender, int target)
    {
        int iSender = GameManager.Instance.getPlayerNumber(sender)-1;
        int iTarget = GameManager.Instance.getPlayerNumber(target)-1; 
        if (!IsPlayerTagIndex(iSender) || !IsPlayerTagIndex(iTarget)) { return; }
        // MsgNo is 1-based and must index all three emoji arrays; anything else is dropped before
        // a sound plays.
        if (MsgNo < 1 || MsgNo > EmojSound.Length || MsgNo > GO_AnimatedPrefab.Length || MsgNo > GO_EmojParticlesPrefab.Length) { return; }

        // The animation lasts for the value that play returns for this emoji's sound, plus 1.
        float fEmojMessageDuration = SoundManager.Instance.play(EmojSound[MsgNo-1]) + 1;

        Log.w("***** EmojMessage " + MsgNo.ToString() +  " SenderId=" + sender.ToString() + " TargetId=" + target.ToString(), 2);
        // Example: MsgNo 6 uses index 5 of the prefab, particle and sound arrays and passes 16 as
        // the last argument; emoji 1 to 5 pass 22.
        Overlay.FlottingGO( GO_AnimatedPrefab[MsgNo-1] ,  GO_PlayersTag[iSender].transform.position, 
                            GO_PlayersTag[iTarget].transform.position,
                            new Vector3(120,120,1), 
                            fEmojMessageDuration, GO_EmojParticlesPrefab[MsgNo-1], (MsgNo > 5) ? 16 : 22 ) ;
        
        
    }

    /// <summary>
    /// Guards against a missing tag array and against seat numbers outside it.
    /// </summary>
    private bool IsPlayerTagIndex(int i)
    {
        return GO_PlayersTag != null && i >= 0 && i < GO_PlayersTag.Length;
    }

}

}

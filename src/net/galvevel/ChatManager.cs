/*
 * Runs a chat screen with two panels: the conversation list ("L") and one player's message thread
 * ("P"). Queries go out through Network.SendMsg with code CGLIST or CGPLAYER. Update polls
 * Network.listReceivedMessage each frame and passes each matching reply to ChatMessagesShowList or
 * ChatMessagesShowPlayer, which rebuild the rows from prefabs. ActivePanel, IdPlayerChat and
 * PlayerMessageIds are set while a panel is shown, and the send, delete, mark-read and refresh
 * calls read them afterwards. A RefreshDelay timer re-sends the active panel's query while the
 * connection is authenticated.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Video;
using Random = UnityEngine.Random;
using SimpleFileBrowser;

namespace net.galvevel
{
	public class ChatManager : MonoBehaviour
	{

		/// <summary>
		/// Rows created by the two show methods. MessagesListInit destroys and clears them, so each
		/// reply replaces the rows instead of adding to them.
		/// </summary>
		List<GameObject> prefabInstances = new List<GameObject>();
		public int scope = 1;
		/// <summary>
		/// Holds "L" or "P" and is set only by ShowMenuButtons. It decides what the back key does,
		/// whether keypad Enter sends, and which query RefreshMessages re-sends.
		/// </summary>
		string ActivePanel = "L";
		/// <summary>
		/// NoMsg values of the displayed thread joined by "*", for example "12*15*20". It is sent
		/// as s1 with both CREADED and CSDEL.
		/// </summary>
		string PlayerMessageIds = "";
		/// <summary>
		/// Parsed messages in display order. OnChatItemClicked indexes it with a 1-based row
		/// number.
		/// </summary>
		List<ChatMessage> ListMessages = new List<ChatMessage>();

		public GameObject ChatList;
		public GameObject ChatPlayerPanel;
		
		public GameObject prefab_receive;
		public GameObject prefab_send;
		public GameObject prefab_list;

		public GameObject SendInputText;



		// The one instance of this manager
		public static ChatManager Instance;


		private GameObject Canvas;
		private GameObject GO_ClassementPar;
		private GameObject GO_Wait;
		private GameObject go_Title;

		/// <summary>
		/// The other participant of the open thread. It is the target for send, delete and
		/// mark-read, and it is i2 of a refresh query.
		/// </summary>
		private int IdPlayerChat;

		/// <summary>
		/// Seconds accumulated since the last reset, either in GoToPlayerMessages or in
		/// RefreshMessages.
		/// </summary>
		private float RefreshDelay;

		private void Awake()
		{
			// Set in Awake, so the instance exists before any Start runs.
			Instance = this;

			Log.Init();

		}



		private void Start()
		{

			Canvas = GameObject.Find("Canvas");

			// Wait indicator found under the Canvas. Both show methods hide it once a reply has
			// been rendered.
			GO_Wait = ProfileManager.FindObjectRecursively(Canvas, "Wait");

			// Both panels stay hidden until the first reply arrives and one of the show methods
			// enables the matching panel.
			ChatList.SetActive(false);
			ChatPlayerPanel.SetActive(false);

			ProfileManager.init();
			Network.ConnectServer();
			// Arriving from the Freinds scene opens the thread for ProfileManager.FreindMessage
			// directly. Otherwise the conversation list is requested.
			if (ProfileManager.PreviousScreen == "Freinds")
			{
				GoToPlayerMessages(ProfileManager.FreindMessage);
			}
			else
			{
				QueryChatMessages("L", 0);
			}

		}

		void Update()
		{

			DoReceivedMessage();

			// Common code
			ProfileManager.Update();

			if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape))
			{
				HandleBackButtonPress();
			}

			// Keypad Enter sends only while the thread panel is active.
			if (Input.GetKeyDown(KeyCode.KeypadEnter) && ActivePanel == "P")
			{
				SendMessage();
			}

			RefreshDelay += Time.deltaTime;
			// The delay keeps growing while the connection is not authenticated, so the refresh
			// fires on the first authenticated frame. After that, RefreshMessages resets the delay
			// to 0, which gives a query about every 10 seconds.
			if (RefreshDelay > 10 && Network.ConnectionStatus == Network.NetworkStatus.ConnectedAuthentificated)
			{
				RefreshMessages();
			}
		}




		public void DoReceivedMessage()
		{

			// One struct is refilled by DeSerialize for each queued string.
			MessageStruct CurrentMessage = new MessageStruct();

			// Only entries that fail to deserialize and CGLIST or CGPLAYER replies are removed.
			// Entries with other codes stay in the queue. Each removal returns, so at most one
			// entry is handled per frame.
			for (int nb = 0; nb < Network.listReceivedMessage.Count; nb++)
			{

				string ReceivedMessage = Network.listReceivedMessage[nb];
				// A reply that fails to deserialize is dropped (no screen can read it) and ends the
				// scan for this frame.
				if (!CurrentMessage.DeSerialize(ReceivedMessage))
				{
					Log.w("CHAT Received Msg ignored" + ReceivedMessage, 5);
					Network.listReceivedMessage.RemoveAt(nb);
					return;
				}

				if (CurrentMessage.CodeMsg == "CGLIST")
				{
					Log.w("CHAT - " + Consts.GetName(CurrentMessage.CodeMsg) + "   " + CurrentMessage.s1, 3);
					Network.listReceivedMessage.RemoveAt(nb);

					ChatMessagesShowList(CurrentMessage.s1);
					return;
				}

				if (CurrentMessage.CodeMsg == "CGPLAYER")
				{
					Log.w("CHAT - " + Consts.GetName(CurrentMessage.CodeMsg) + "   " + CurrentMessage.s1, 3);
					Network.listReceivedMessage.RemoveAt(nb);

					ChatMessagesShowPlayer(CurrentMessage.s1);
					return;
				}


			}



		}



		// typ = L  Liste des messages
		// typ = P  Messages dun player
		public void QueryChatMessages(string typ, int IdPlayer)
		{
			Log.w("QueryChatMessages type=" + typ + "   Id=" + IdPlayer, 2);

			MessagesListInit();


			MessageStruct mess = new MessageStruct();
			mess.RoomId = ProfileManager.room_id;
			mess.Dest = "F";
			// Any typ other than "L" is sent as a CGPLAYER query.
			mess.CodeMsg = (typ == "L") ? "CGLIST" : "CGPLAYER";
			mess.PlayerSender = ProfileManager.player.profile.Id;
			// i1 carries the own profile id and i2 the other player, which is 0 for the list
			// query.
			mess.PlayerTarget = -99;
			mess.i1 = ProfileManager.player.profile.Id;
			mess.i2 = IdPlayer;

			Network.SendMsg(mess);
		}


		public void MessagesListInit()
		{
			ListMessages.Clear();
			foreach (GameObject gameObject in prefabInstances)
			{
				Destroy(gameObject);
			}
			prefabInstances.Clear();
		}


		public void ScrollToStart(GameObject menuContainer)
		{
			RectTransform contentRect = menuContainer.GetComponent<RectTransform>();
			// Putting anchoredPosition back to zero returns the content to its starting scroll
			// position.
			contentRect.anchoredPosition = Vector2.zero;
		}



		public void ChatMessagesShowList(string ChatStr)
		{
			GameObject go_new;
			GameObject go_child;
			int NB = 0;
			string sep = "*";
			string sepLignes = "/";

			ChatList.SetActive(true);
			ChatPlayerPanel.SetActive(false);

			ShowMenuButtons("L");

			ChatMessage message;

			// Rows are separated by "/" and their fields by "*". For example, "a*b/c*d/" splits
			// into three pieces, and the trailing empty piece is skipped after Trim.
			var lignes = ChatStr.Split(new string[] { sepLignes }, StringSplitOptions.None);
			Log.w("ChatMessagesShow NbLignes=" + lignes.Length, 2);


			GameObject container = ProfileManager.FindObjectRecursively(Canvas, "ChatListContainer");

			MessagesListInit();


			for (int nb = 0; nb < lignes.Length; nb++)
			{
				string ligne = lignes[nb].Trim();
				if (!string.IsNullOrEmpty(ligne))
				{

					message = ChatMessage.Deserialize(ligne);
					ListMessages.Add(message);

					string[] fields = ligne.Split(new string[] { sep }, StringSplitOptions.None);
					// NB counts only non-empty rows, so after the Add it equals
					// ListMessages.Count. The click handler uses this 1-based index.
					NB++;

					// New list row
					go_new = Instantiate(prefab_list, container.transform);
					prefabInstances.Add(go_new);

					// NB is declared outside the loop. A lambda capturing NB directly would read
					// its final value for every row, so the current value is copied into a new
					// wrapper per row.
					ButtonParamWrapper paramWrapper = new ButtonParamWrapper { ligne = NB };
					go_new.GetComponent<Button>().onClick.AddListener(() => OnChatItemClicked(paramWrapper.ligne));
					// The row itself and its inner "Button" child both open the same conversation.
					ProfileManager.FindObjectRecursively(go_new, "Button").GetComponent<Button>().onClick.AddListener(() => OnChatItemClicked(paramWrapper.ligne));

					// Player picture
					PictureManager pictureManager = ProfileManager.FindObjectRecursively(ProfileManager.FindObjectRecursively(go_new, "PlayerTag"), "Image").GetComponent<PictureManager>();
					if (pictureManager == null)
					{
						Log.w("GetComponent PictureManager not found", 5);
					}
					pictureManager.SetPicture(message.PlayerAvatarType, message.PlayerAvatarFileName);

					GameObject MSG_PANEL = ProfileManager.FindObjectRecursively(go_new, "MsgPanel");

					// Name and patronyme
					go_child = ProfileManager.FindObjectRecursively(MSG_PANEL, "Nickname");
					go_child.GetComponent<TextMeshProUGUI>().text = message.NickName;

					// Message text
					go_child = ProfileManager.FindObjectRecursively(MSG_PANEL, "Text");
					// fix if Arabic
					if (ContainsArabicWords(message.Msg))
					{
						string fixedText = ArabicSupport.ArabicFixer.Fix(message.Msg, true, false);
						go_child.GetComponent<Text>().text = fixedText;
					}
					else
					{
						go_child.GetComponent<Text>().text = message.Msg;
					}


					// Time
					go_child = ProfileManager.FindObjectRecursively(MSG_PANEL, "Time");
					go_child.GetComponent<TextMeshProUGUI>().text = message.Timestamp;

					// Nb msg
					go_child = ProfileManager.FindObjectRecursively(go_new, "NB");
					go_child = ProfileManager.FindObjectRecursively(go_child, "TXT");
					go_child.GetComponent<Text>().text = message.NB.ToString();

					go_child = ProfileManager.FindObjectRecursively(go_new, "NB_NEW");
					// The new-message badge is hidden when NB_NEW is zero. Otherwise its TXT child
					// shows the count.
					if (message.NB_NEW == 0)
					{
						go_child.SetActive(false);
					}
					else
					{
						go_child = ProfileManager.FindObjectRecursively(go_child, "TXT");
						go_child.GetComponent<Text>().text = message.NB_NEW.ToString();
					}

				}
			}
			GO_Wait.SetActive(false);
		}



		public void ChatMessagesShowPlayer(string ChatStr)
		{
			GameObject go_new;
			GameObject go_child;
			int NB = 0;
			string sep = "*";
			string sepLignes = "/";

			ChatList.SetActive(false);
			ChatPlayerPanel.SetActive(true);

			ShowMenuButtons("P");

			// Cleared so the ids describe only the thread being rendered.
			PlayerMessageIds = "";

			ChatMessage message;

			var lignes = ChatStr.Split(new string[] { sepLignes }, StringSplitOptions.None);
			Log.w("ChatMessagesShow NbLignes=" + lignes.Length, 2);

			GameObject container = ProfileManager.FindObjectRecursively(Canvas, "ChatPlayerContainer");

			MessagesListInit();

			for (int nb = 0; nb < lignes.Length; nb++)
			{
				string ligne = lignes[nb].Trim();
				if (!string.IsNullOrEmpty(ligne))
				{
					message = ChatMessage.Deserialize(ligne);
					ListMessages.Add(message);

					// The "*" is added only between ids, never before the first.
					if (PlayerMessageIds != "")
					{
						PlayerMessageIds = PlayerMessageIds + "*";
					}
					PlayerMessageIds = PlayerMessageIds + message.NoMsg;





					string[] fields = ligne.Split(new string[] { sep }, StringSplitOptions.None);
					NB++;

					// Messages sent by the current player use prefab_send. All other messages use
					// prefab_receive.
					if (message.IdSender == ProfileManager.player.profile.Id)
					{
						// New list row
						go_new = Instantiate(prefab_send, container.transform);
					}
					else
					{
						// New list row
						go_new = Instantiate(prefab_receive, container.transform);
					}
					prefabInstances.Add(go_new);

					GameObject MSG_PANEL = ProfileManager.FindObjectRecursively(go_new, "MsgPanel");

					// Name and patronyme
					go_child = ProfileManager.FindObjectRecursively(MSG_PANEL, "Nickname");
					go_child.GetComponent<TextMeshProUGUI>().text = message.NickName;

					// Message text
					go_child = ProfileManager.FindObjectRecursively(MSG_PANEL, "Text");
					// fix if Arabic
					if (ContainsArabicWords(message.Msg))
					{
						string fixedText = ArabicSupport.ArabicFixer.Fix(message.Msg, true, false);
						go_child.GetComponent<Text>().text = fixedText;
					}
					else
					{
						go_child.GetComponent<Text>().text = message.Msg;
					}



					// Time
					go_child = ProfileManager.FindObjectRecursively(MSG_PANEL, "Time");
					go_child.GetComponent<TextMeshProUGUI>().text = message.Timestamp;
				}
			}

			// CREADED is sent only when the thread has at least one message.
			if (PlayerMessageIds != "")
			{
				ChatMarkReaded();
			}


			GO_Wait.SetActive(false);
		}


		public void OnChatItemClicked(int n)
		{
			Log.w("OnChatItemClicked n=" + n, 3);

			// n is 1-based, so row 1 maps to ListMessages[0].
			GoToPlayerMessages(ListMessages[n - 1]);
		}

		public void GoToPlayerMessages(ChatMessage message)
		{
			// Picks the other participant: the sender when the current player is the target,
			// otherwise the target.
			if (ProfileManager.player.profile.Id == message.IdTarget)
			{
				IdPlayerChat = message.IdSender;
			}
			else
			{
				IdPlayerChat = message.IdTarget;
			}
			
			// Resetting the timer keeps Update from triggering a refresh just after the thread is
			// opened.
			RefreshDelay = 0.0f;
			

			ChatList.SetActive(false);
			ChatPlayerPanel.SetActive(true);

			GameObject Panel = ProfileManager.FindObjectRecursively(ChatPlayerPanel, "SenderPlayer");

			// Player picture
			PictureManager pictureManager = ProfileManager.FindObjectRecursively(ProfileManager.FindObjectRecursively(Panel, "PlayerImage"), "Image").GetComponent<PictureManager>();
			if (pictureManager == null)
			{
				Log.w("GetComponent PictureManager not found", 5);
			}
			pictureManager.SetPicture(message.PlayerAvatarType, message.PlayerAvatarFileName);

			// Name and patronyme
			ProfileManager.FindObjectRecursively(Panel, "Nickname").GetComponent<TextMeshProUGUI>().text = message.NickName;

			// This query clears the old rows. The thread is drawn when the CGPLAYER reply is
			// handled in DoReceivedMessage.
			QueryChatMessages("P", IdPlayerChat);

		}



		public void SendMessage()
		{
			string message = SendInputText.GetComponent<TMP_InputField>().text;

			// Removes the characters used as field and row separators in replies ("*" and "/"),
			// plus ";", "\" and "&". For example, "hi * you/" becomes "hi  you".
			message = message.Trim();
			message = message.Replace(";", "");
			message = message.Replace("*", "");
			message = message.Replace("/", "");
			message = message.Replace("\\", "");
			message = message.Replace("&", "");

			// An input that is empty after stripping returns early, leaving the input field
			// untouched.
			if (message.Length == 0)
			{
				return;
			}

			Log.w(message, 3);

			// Clear input
			SendInputText.GetComponent<TMP_InputField>().text = "";


			MessageStruct mess = new MessageStruct();
			mess.RoomId = ProfileManager.room_id;
			mess.Dest = "F";
			// The thread is not redrawn here. The new message appears after the next CGPLAYER
			// reply.
			mess.CodeMsg = "CSTXT";
			mess.PlayerSender = ProfileManager.player.profile.Id;
			mess.PlayerTarget = IdPlayerChat;
			mess.s1 = message;

			Network.SendMsg(mess);
		}

		public static void GoToPreviousScreen()
		{
			Log.w("GoToPreviousScreen " + ProfileManager.PreviousScreen, 2);
			// PreviousScreen is only logged; the scene loaded is always "Menu".
			ProfileManager.GoToScene("Menu");
		}

		public void HandleBackButtonPress()
		{
			// In the list panel the back key leaves the scene. In the thread panel it hides both
			// panels and requests the list again.
			if (ActivePanel == "L")
			{
				GoToPreviousScreen();
				return;
			}

			ChatList.SetActive(false);
			ChatPlayerPanel.SetActive(false);

			QueryChatMessages("L", 0);
		}




		// Affiche le bon boutons sur le menu
		// Chat par joeur ou Liste des chats
		public void ShowMenuButtons(string Panel)
		{
			// This is the only place ActivePanel changes. Both show methods and ButtonDelClicked
			// go through it.
			ActivePanel = Panel;
			ProfileManager.FindObjectRecursively(Canvas, "ButtonFreinds").gameObject.SetActive(ActivePanel == "L");
			ProfileManager.FindObjectRecursively(Canvas, "ButtonSmiley").gameObject.SetActive(false);
			ProfileManager.FindObjectRecursively(Canvas, "ButtonAttachment").gameObject.SetActive(false);
			ProfileManager.FindObjectRecursively(Canvas, "ButtonDelete").gameObject.SetActive(ActivePanel == "P");
		}


		public void ButtonSmyliesClicked()
		{

		}
		public void ButtonDelClicked()
		{
			// The view switches to the list panel locally, but the existing rows are left in place
			// and no CGLIST query is sent here. CSDEL carries every id of the displayed thread.
			ChatList.SetActive(true);
			ChatPlayerPanel.SetActive(false);
			ShowMenuButtons("L");
			MessageStruct mess = new MessageStruct();
			mess.RoomId = ProfileManager.room_id;
			mess.Dest = "F";
			mess.CodeMsg = "CSDEL";
			mess.PlayerSender = ProfileManager.player.profile.Id;
			mess.PlayerTarget = IdPlayerChat;
			mess.s1 = PlayerMessageIds;
			Log.w("ButtonDelClicked Sender=" + mess.PlayerSender + "   Target=" + mess.PlayerTarget, 2);

			Network.SendMsg(mess);

		}


		public void ChatMarkReaded()
		{
			MessageStruct mess = new MessageStruct();

			mess.RoomId = ProfileManager.room_id;
			mess.Dest = "F";
			mess.CodeMsg = "CREADED";
			mess.PlayerSender = ProfileManager.player.profile.Id;
			mess.PlayerTarget = IdPlayerChat;
			mess.s1 = PlayerMessageIds;

			Network.SendMsg(mess);

		}


		public void GoToFreinds()
		{
			// Nothing happens while the network is disconnected.
			if(!Network.isConnected())
			{
				return;
			}
			
			ProfileManager.GoToScene("Freinds");
		}

		public void RefreshMessages()
		{
			// Update calls this only after more than 10 seconds, so this 5-second check matters
			// only for other callers.
			if(RefreshDelay < 5)
			{
				return;
			}
			RefreshDelay = 0.0f;
			QueryChatMessages(ActivePanel, IdPlayerChat);
		}


		private static bool ContainsArabicWords(string input)
		{
			// Regex pour les mots arabes
			string arabicRegex = @"\p{IsArabic}";
			// \p{IsArabic} matches any character in the Unicode Arabic block, so a single Arabic
			// letter makes the result true.
			MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(input, arabicRegex);

			// Vérifier s'il y a au moins un caractère arabe
			return matches.Count > 0;
		}

	}
}

/*
 * Runs the multiplayer lobby screen. On start it sets up config, logging and the profile and
 * connects to the server. Each frame it reads the shared Network.listReceivedMessage queue, asks
 * for the room list on a timer and sets the panels from Network.ConnectionStatus. A room-list
 * reply (LAR) is parsed into listAvailableRooms and drawn into the fixed GO_RoomList slots, and
 * each free seat's toggle sends a join request (LCAJR). A join reply (LRJ) copies the game
 * settings into DataManager and ProfileManager and loads the Game scene, while buttons create a
 * room, start single play or leave the lobby.
 */
using TMPro;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace net.galvevel
{
	public class Lobby : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake; the last Lobby to wake replaces any earlier one.
		/// </summary>
		public static Lobby Instance;

		[Header("UI References")]
		public GameObject GO_NetworkStatus;
		public Text TitleText;

		[Header("Panels")]
		public GameObject ProfilePanel;
		public GameObject SinglePanel;
		public GameObject SinglePlayButton;
		public GameObject CreateRoomPanel;
	 
		public GameObject WaitingPanelObject;
		public bool isWaitingVisible;

		/// <summary>
		/// Fixed room slots: at most GO_RoomList.Length rooms are ever drawn, whatever the server
		/// sends. Each slot needs a child AvatarsGroup holding AvatarCircle1 to AvatarCircle4
		/// toggles, and a GameNameText descendant.
		/// </summary>
		public GameObject[] GO_RoomList;

		[SerializeField] GameObject GO_LogText;

		SrvPlayer srvPlayer = new SrvPlayer();
		/// <summary>
		/// Refilled only by an LAR reply; its count decides how many slots SetActivePanel turns on.
		/// </summary>
		public List<PlayerRoomData> listAvailableRooms = new List<PlayerRoomData>();
		/// <summary>
		/// Seconds since the last room-list request. Start sets it to 6 so the first request goes
		/// out about one second after authentication (6 plus deltaTime passes 7). After that
		/// AskAvailableRooms resets it to 0, so requests repeat about every 7 seconds.
		/// </summary>
		float AvailableRoomsDelay = 19.5f;


		//================================================ Awake ============
        public void Awake()
		{
			// Set before any Start runs, so other scripts can reach the lobby from their own
			// Start.
			Instance = this;
			// Config and Log are set up here, ahead of Start, because Start and Update log and use
			// the network straight away.
			Config.init();
			Log.Init();
		}


		//================================================ Start ============
		void Start () 
		{
			// Entering the lobby always leaves single-player mode; SinglePlayButtonClicked is the
			// only place that turns it back on.
			DataManager.isSingleMode = false;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			TitleText.text = DataManager.gameNames[(int)DataManager.typeGame];
			// Panels are set once before connecting so the screen matches the current connection
			// state on the first frame.
			SetActivePanel();
			ProfileManager.init();
			Network.ConnectServer ();
			AvailableRoomsDelay = 6;
		}


		//================================================ Update ============
		void Update () 
		{
		 	// Escape is checked before the scene test, so it leaves for the Menu even when the
		 	// active scene is not Lobby.
		 	if (Input.GetKeyDown(KeyCode.Escape)) 
	        {
				OnExitButtonClicked();
			}

			if (SceneManager.GetActiveScene().name != "Lobby") { return; }
			AvailableRoomsDelay += Time.deltaTime;
			// The request goes out only once the connection is authenticated; before that the
			// timer keeps growing, so the first request fires as soon as authentication arrives.
			if (AvailableRoomsDelay > 7 && Network.ConnectionStatus == Network.NetworkStatus.ConnectedAuthentificated)
			{
				AskAvailableRooms();
			}
		 	
			// Runs every frame so the panels follow connection changes without an event.
			SetActivePanel();
			DoReceivedMessage();
			ProfileManager.Update(); 
		}
	 

		//==================================================== DoReceivedMessage ============
	    public void DoReceivedMessage()
	    {
	    	MessageStruct Msg = new MessageStruct();
	    	// Only the head of the queue is handled, so at most one message is processed per
	    	// frame.
	    	int i = Network.listReceivedMessage.Count;
	    	if (i == 0) { return; }
	    	
	    	string strMsg = Network.listReceivedMessage[0];
	    	// A message that fails to deserialize is dropped: no screen can read it.
	    	if (!Msg.DeSerialize(strMsg)) 
	    	{
	    		Log.w("Lobby Received Msg ignored" + strMsg, 5);
	    		Network.listReceivedMessage.RemoveAt(0);
	    		return; 
	    	}

	    	// A message meant for another destination stays at the head of the queue; the lobby
	    	// reads nothing else until something else removes it.
	    	if (Msg.Dest != "L") { return; }

	    	Log.w("Lobby - Doieng received Msg:  " + strMsg, 3);
	    	SetActivePanel();
	    	// Removed only after the destination check, so a lobby message is taken off the queue
	    	// exactly once.
	    	Network.listReceivedMessage.RemoveAt(0);

	    	Log.w("Lobby - " + Consts.GetName(Msg.CodeMsg), 3);

	    	// avez la lsite de la room
	    	if (Msg.CodeMsg == "LAR")
	    	{
	    		// The room list arrives as '|'-separated records; an empty payload is no room.
	    		string[] strSplit = Msg.x.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
	    		Log.w("****** Nb Rooms= " + strSplit.Length.ToString(), 2);

				// The list is rebuilt from scratch on each reply, so rooms that have closed
				// disappear.
				listAvailableRooms.Clear();
	    		for (int ii=0; ii<strSplit.Length; ii++)
	    		{ 
					PlayerRoomData roomInfo = new PlayerRoomData();
					roomInfo.DeSerialize( strSplit[ii]);
					listAvailableRooms.Add(roomInfo);
				}

				// Every slot is hidden first, which also drops its seat listeners, so RoomSetInfo
				// can add fresh ones without stacking. Example: 5 rooms with 3 slots draws rooms 0
				// to 2 only.
				for (int ii=0; ii<GO_RoomList.Length; ii++)
	    		{ 
					RoomHide(GO_RoomList[ii]);
				}

				for (int ii=0; ii<listAvailableRooms.Count && ii < GO_RoomList.Length; ii++)
	    		{  
					RoomSetInfo(GO_RoomList[ii], listAvailableRooms[ii]);
				}
			}

	    	// Join reply: x carries the game settings, i1 the room id, i2 equal to 1 means the
	    	// game has already started, and i3 the master player.
	    	if (Msg.CodeMsg == "LRJ")
	    	{
	    		DataManager.GameParam  = Msg.x;
	    		DataManager.isGameStarted = (Msg.i2 == 1) ? true : false;
	    		DataManager.Masterplayer_id = Msg.i3;
	    		DataManager.isSingleMode = false;
	    		DataManager.isDoingEvent = false;

				ProfileManager.room_id = Msg.i1;
	    		ProfileManager.GoToScene("Game");
			}


	    }

		//==================================================== AskAvailableRooms ============
		public void AskAvailableRooms()
	    {
			// Throttle: a call less than 3 seconds after the last request is dropped.
			if (AvailableRoomsDelay < 3) { return; } // on limite
			AvailableRoomsDelay = 0;

	    	Log.w("AskAvailableRooms  NickName=" + 
	    		ProfileManager.player.profile.NickName + "  Id= " + ProfileManager.player.profile.Id.ToString(), 2);
	    	// Room-list request: i1 game type, i2 player id, i3 current room id.
	    	MessageStruct Msg = new MessageStruct(); 
	    	Msg.CodeMsg = "LCAAR"; 
	    	Msg.Dest = "L";
	    	Msg.i1 =(int) DataManager.typeGame;
	    	Msg.i2 = ProfileManager.player.profile.Id;
	    	Msg.i3 = ProfileManager.room_id;
	    	Network.SendStrMsg(Msg.Serialize(), Msg.Dest);
	    } 

	    //==================================================== SetPlayerInfo ============
	    public void SetPlayerInfo()
	    {
	    }

 	public void OnBackButtonClicked()
	{
		Log.w("OnBackButtonClicked ...", 2);
		// The true argument is passed straight to Network.DisConnectServer.
		Network.DisConnectServer (true);
	}

	public void OnExitButtonClicked()
	{
		Log.w("OnExitButtonClicked ...", 2);
		ProfileManager.GoToScene("Menu");
	}
 

	/// <summary>
	/// PlayerTarget -99 and i2 set to the player's own id go with the LCACR create request. The
	/// local player is recorded as master at once, before any reply; the wait message is shown for
	/// 10 seconds.
	/// </summary>
	public void OnCreateRoomButtonClicked()
	{
		Log.w("OnCreateRoomButtonClicked ...", 2);
		ProfileManager.ShowModalMessage("PleaseWaitGameToStart" , "", Color.cyan, 10f);
		Network.SendMsg(new MessageStruct(){Dest = "L", CodeMsg = "LCACR", 	PlayerSender=ProfileManager.player.profile.Id, 
			PlayerTarget=-99,	i1 = (int)DataManager.typeGame,		i2 = ProfileManager.player.profile.Id} );

		DataManager.Masterplayer_id = ProfileManager.player.profile.Id;
	}

	public void OnLeaveGameButtonClicked()
	{
		Log.w("OnLeaveGameButtonClicked ...", 2);
	}
	 
	public void OnRoomListButtonClicked()
	{
		Log.w("OnRoomListButtonClicked ...", 2);
		SetActivePanel();
	}	

	public void OnStartGameButtonClicked()
	{
		Log.w("OnStartGameButtonClicked ...", 2);
	}	
	
	/// <summary>
	/// Hides the slot and clears the seat toggle listeners so that a later RoomSetInfo starts with
	/// none attached.
	/// </summary>
	private void RoomHide(GameObject room)
	{
		room.SetActive(false);
		GameObject tog_group = room.transform.Find("AvatarsGroup").gameObject;
		// Seats are numbered 1 to 4 to match the AvatarCircle names.
		for (int ii=1; ii<=4;ii++)
		{
			GameObject go_AvatarCircle = FindGameObjectInChildren(tog_group, "AvatarCircle" + ii.ToString());
			go_AvatarCircle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners(); 		
		}

	}
	private void RoomShowe(GameObject room)
	{
		room.SetActive(true);
	}

	/// <summary>
	/// Called every frame and after messages. The create-room panel depends on the order of the
	/// NetworkStatus enum: it shows only above Connected. Before authentication all room slots are
	/// hidden.
	/// </summary>
	public void SetActivePanel()
	{
		ProfilePanel.SetActive(true);
		CreateRoomPanel.SetActive(Network.ConnectionStatus > Network.NetworkStatus.Connected);
		if (Network.ConnectionStatus == Network.NetworkStatus.Initiating) 
		{
			SinglePanel.SetActive(true);
			for (int ii=0; ii<GO_RoomList.Length; ii++)
	    		{ 
					RoomHide(GO_RoomList[ii]);
				}
		}
		 
		else  if (Network.ConnectionStatus == Network.NetworkStatus.Connected) 
		{
			SinglePanel.SetActive(true);
			for (int ii=0; ii<GO_RoomList.Length; ii++)
    		{ 
				RoomHide(GO_RoomList[ii]);
			}
		}
		if (Network.ConnectionStatus >= Network.NetworkStatus.ConnectedAuthentificated) 
		{
			SinglePanel.SetActive(true);
			// Only slots with a matching room are turned on; slots past listAvailableRooms.Count
			// keep whatever state the last LAR reply gave them.
			for (int ii=0; ii<GO_RoomList.Length && ii < listAvailableRooms.Count; ii++)
    		{ 
				RoomShowe(GO_RoomList[ii]);
			}
		}
 
	}


	//===================== FindGameObjectInChildren   =======================================
	    public GameObject FindGameObjectInChildren(GameObject parentGameObject, string gameObjectName)
	    {
	        // Transform.Find looks at direct children or a '/' path, not at all descendants. A
	        // miss is logged and gives null.
	        Transform child = parentGameObject.transform.Find(gameObjectName);
	        if (child != null)
	            return child.gameObject;
	 
	        Log.w("Le GameObject " + gameObjectName + " n'a pas été trouvé dans la descendance de " + parentGameObject.name, 5);
	        return null;
	    }


	//==================================================== OnRoomSelectionClicked ============
	    public void OnRoomSelectionClicked(bool isOn, int RoomId, string ObjectName, int n)
	    {
	    	// Toggle events also fire when a seat turns off; those are ignored.
	    	if (isOn)
	    	{
	    		// The seat number comes from the toggle's name, for example AvatarCircle3 gives
	    		// n=3. The passed n is kept only when no name matches.
	    		if (ObjectName == "AvatarCircle1") 	{ n=1; }
	    		else if (ObjectName == "AvatarCircle2") 	{ n=2; }
	    		else if (ObjectName == "AvatarCircle3") 	{ n=3; }
	    		else if (ObjectName == "AvatarCircle4") 	{ n=4; }
	    		
				Log.w("OnRoomSelectionClicked isOn=" + isOn.ToString() + 
					"   RoomId=" + 	RoomId.ToString() + "   ObjectName=" + ObjectName + "  NoAvatar = " + n.ToString(), 3);
	    	 

	    		// Join request: i1 player id, i2 room id, i3 seat number, s1 empty.
	    		MessageStruct Msg = new MessageStruct(); 
		    	Msg.CodeMsg = "LCAJR"; 
		    	Msg.Dest = "L";
		    	Msg.i1 = ProfileManager.player.profile.Id;
		    	Msg.i2 = RoomId;
		    	Msg.i3 = n;		    	 
			 	Msg.s1 = ""; 		    	 
		    	Network.SendStrMsg(Msg.Serialize(), Msg.Dest);
			}
	    }



	//==================================================== RoomSetInfo ============
    public void RoomSetInfo(GameObject go, PlayerRoomData roomInfo)
    {  
    	Log.w("RoomSetInfo Initialize room  no " + roomInfo.room_id.ToString() + "..." + go.name, 4);
     	GameObject GO_GameNameText	= ProfileManager.FindObjectRecursively(go, "GameNameText");
    	Text GameNameText = GO_GameNameText.GetComponent<Text>();
    	// roomInfo.typeGame indexes DataManager.gameNames directly, like TitleText does in Start.
    	GameNameText.text = DataManager.gameNames[roomInfo.typeGame];

		GameObject tog_group = go.transform.Find("AvatarsGroup").gameObject;
		// Reads index 0 to 3 of each per-seat array in roomInfo, so each array needs at least four
		// entries.
		for (int ii=0; ii<4;ii++)
		{
			// Seat avatars are filled by coroutines, so they can appear after this method returns.
			StartCoroutine( ProfileManager.RoomSetAvatarCoroutine(tog_group, 
				roomInfo.room_id,
				ii+1, 
				roomInfo.PlayerIds[ii],
				roomInfo.Nicknames[ii],
				roomInfo.typeGame,
				roomInfo.scores[ii], 
				roomInfo.TypeAvatars[ii],
				roomInfo.AvatarNames[ii],
				roomInfo.CountryCodes[ii],
				roomInfo.GradeLevels[ii],
				"") 
			);
			// Only empty seats (id 0 or below) get a join listener; occupied seats stay
			// unclickable.
			if (roomInfo.PlayerIds[ii] <= 0)
			{
				GameObject go_AvatarCircle = FindGameObjectInChildren(tog_group, "AvatarCircle" + (ii+1).ToString());
				go_AvatarCircle.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
				{  
					// The seat sent is rebuilt from go_AvatarCircle.name inside
					// OnRoomSelectionClicked, so it does not depend on the captured loop variable.
					OnRoomSelectionClicked(isOn,  roomInfo.room_id, go_AvatarCircle.name,  ii );
				});
			}
		}
	}


	public void SinglePlayButtonClicked()
	{
		Log.w("SinglePlay ...", 2);
		DataManager.isSingleMode = true;
	    // Room id 0 marks single play for the Game scene.
	    ProfileManager.room_id = 0;
		ProfileManager.GoToScene("Game");
	}

	public static void GoToLeaderboard()
	{
	    // Does nothing while offline; no message is shown.
	    if (!Network.isConnected()) { return; }
		ProfileManager.GoToScene("Leaderboard"); 	 
	}

    }
}

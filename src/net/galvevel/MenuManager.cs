/*
 * Drives the main menu screen: on load it reads stored settings, picks the first-run panel
 * (language choice, then terms), connects to the server and starts polling for the unread message
 * count. Buttons call its public methods to switch panels, set language and level, and move to
 * other scenes through ProfileManager.GoToScene. GoToLeaderboard, GoToFreinds and GoToChat do
 * nothing while Network reports no connection. Coroutines on this behaviour run the delayed panel
 * changes and the message poll, and RefreshScreen stops them all before restarting the poll.
 * Instance is set in Awake, so other code can reach the menu through it only after that.
 */
using net.galvevel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Text;
using System;
using System.Security.Cryptography;
using TMPro;
using static net.galvevel.MenuManager;

namespace net.galvevel
{
	//MenuManager handles the various menu panels, declares menu functions and misc events
	public class MenuManager : MonoBehaviour
	{
		// SIngleton
		public static MenuManager Instance;

		[Header("References")]
		public GameObject PopupTextPrefab;


		/// <summary>
		/// Indexed by ChangeWindow, GameMode (index 3) and WaitForChange; an id outside the array
		/// throws.
		/// </summary>
		[SerializeField] GameObject[] MenuPanels;
		[SerializeField] Animator PanelAnimator;
		[SerializeField] GameObject AdmobPrefab;
		[SerializeField] Animator LoadAnimator;
		/// <summary>
		/// Each entry must carry an AnimateCards component, whose Animate coroutine RefreshScreen
		/// restarts.
		/// </summary>
		[SerializeField] GameObject[] RefreshScreenObjects;
		[SerializeField] GameObject GO_NetworkStatus;
		/// <summary>
		/// Badge with a child named TXT that holds the unread count; ShowNbMessage hides it when
		/// the count is 0.
		/// </summary>
		[SerializeField] GameObject GO_NbMessages;
		[SerializeField] GameObject GO_InfoPanel;

		[Header("Languages")]
		[SerializeField] GameObject GO_Languages;
		[SerializeField] GameObject GO_Conditions;
		/// <summary>
		/// Holds one child per language code; SetLanguages leaves visible only the child matching
		/// the chosen language.
		/// </summary>
		[SerializeField] GameObject GO_BtnLanguage;

		[Header("Options")]
		[SerializeField] GameObject GO_Options;
		public Slider LevelSlider;
		public Text LevelSliderText;
		public Text LevelDifficultyText;
		public Slider MusicSlider;
		public Slider SoundsSlider;

		[Header("SignUp")]
		public GameObject GO_RegisterSignUp;
		public GameObject GO_Login;

		[Header("Debug")]
		public Text GO_IPTxt;
		public Text GO_ConfigTxt;

		// SIGN UP

		private string _player1;
		private string _player2;



		//Loads configuration, log, language and profile on starting application
		private void Awake()
		{

			// Set first, so the menu is reachable through Instance before any of the setup below
			// runs.
			Instance = this;

			// Config comes first because the next lines read stored values from it.
			Config.init();
			Log.Init();

            
			// An empty string means no stored choice, which Start uses to open the language panel.
			ProfileManager.language = Config.GetString("Lang","");
			ProfileManager.ConditionsAccept = Config.GetString("ConditionsAccept","");
			// Runs after ProfileManager.language has been filled from Config.
			I18n.LoadLanguage();

            ProfileManager.init();
		}

		void Start()
		{
			Log.w("***********************************", 2);
			// Keeps the device screen from dimming or locking while the app runs.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Log.w("MenuManager Start Lang="+ProfileManager.language, 2);

			// The two first-run checks are exclusive: with no language stored, this call does not
			// show the terms panel.
			if (ProfileManager.language == "")  // First connection
			{
                ShowLanguages();
            }
			else if (Config.GetString("ConditionsAccept","") == "")  // First connection
            {
                ShowTermsConditions();
			}

			// ConnectServer returns at once when already connected, so reloading the menu scene
			// does not open a second connection.
			Network.ConnectServer();

			// The poll runs for this behaviour's life unless RefreshScreen or another
			// StopAllCoroutines call ends it.
			StartCoroutine(GetNbMessages());
		}

		public void ShowTermsConditions()
		{
			GO_Conditions.SetActive(true);
			// Only FR gets the French text; every other language, including ones without their own
			// text, gets the English one.
			ProfileManager.FindObjectRecursively(GO_Conditions, "FR").SetActive(ProfileManager.language == "FR");
            ProfileManager.FindObjectRecursively(GO_Conditions, "EN").SetActive(ProfileManager.language != "FR");
        }


		/// <summary>
		/// Makes the main camera draw over the whole screen when its pixel size no longer matches
		/// the screen's; equal sizes leave the rect alone.
		/// </summary>
		private void OnResolutionChanged()
		{
			// If the screen dimensions passed in are different from the current screen
			if (Screen.width != Camera.main.pixelWidth || Screen.height != Camera.main.pixelHeight)
			{
				// Resize the camera pixel rect
				Camera.main.pixelRect = new Rect(0, 0, Screen.width, Screen.height);
			}
		}


		void Update()
		{
			// Debug texts rewritten every frame; GetCurrentServerIP gives an empty string before
			// any server address is listed.
			GO_IPTxt.text = NetworkClient.GetCurrentServerIP();
			GO_ConfigTxt.text = Config.filename;

			// Unity reports the Android back key as Escape, so back quits the app from this menu.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnExit();
			}

			// ProfileManager.Update is driven from this frame loop, and the info panel's
			// visibility is then synced to its flag.
			ProfileManager.Update();
			GO_InfoPanel.SetActive(ProfileManager.isInfoPanelShow);
		}



		public void SetLevel()
		{
			// The slider value is truncated to an int, and the same int is stored as the play
			// level and picks the label.
			int val = (int)LevelSlider.value;
			Debug.Log("SetLevel V="+val);
			DataManager2.SetPlayLevel(val);

			// 1 shows Easy, 2 shows Medium, and any other value, for example 3 or 0, shows Hard.
			LevelDifficultyText.text = (val == 1 ? I18n.Translate("Easy") : (val == 2 ? I18n.Translate("Medium") : I18n.Translate("Hard")));
		}


		public void SetLanguages(string lang, bool isFromStart=false)
		{
			// Upper-casing makes "fr" and "FR" the same choice, both for the stored value and for
			// matching the button children.
			lang = lang.ToUpper();
			Config.Set("Lang", lang);
			Log.w("Language set to "+lang, 4);

			// Only the child named after lang stays visible; a code outside these nine hides them
			// all.
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "AR").SetActive(lang == "AR");
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "DE").SetActive(lang == "DE");
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "EN").SetActive(lang == "EN");
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "ES").SetActive(lang == "ES");
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "FR").SetActive(lang == "FR");
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "IT").SetActive(lang == "IT");
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "PT").SetActive(lang == "PT");
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "RU").SetActive(lang == "RU");
			ProfileManager.FindObjectRecursively(GO_BtnLanguage, "TR").SetActive(lang == "TR");

            // isFromStart lets a caller apply the choice without closing the panel and reloading
            // the Menu scene.
            if (!isFromStart)
            {
				BackToMainMenu();
			}
		}

		public void BackToMainMenu()
		{
			// The panel is hidden and translations reloaded before the Menu scene is loaded again.
			GO_Languages.SetActive(false);
			I18n.LoadLanguage();
			ProfileManager.GoToScene("Menu");
		}

		public void ShowOptions()
		{
			// Uses ProfileManager.language, not the Config value that SetLanguages writes.
			string lang = ProfileManager.language;

			ProfileManager.FindObjectRecursively(GO_Options, "AR").SetActive(lang == "AR");
			ProfileManager.FindObjectRecursively(GO_Options, "DE").SetActive(lang == "DE");
			ProfileManager.FindObjectRecursively(GO_Options, "EN").SetActive(lang == "EN");
			ProfileManager.FindObjectRecursively(GO_Options, "ES").SetActive(lang == "ES");
			ProfileManager.FindObjectRecursively(GO_Options, "FR").SetActive(lang == "FR");
			ProfileManager.FindObjectRecursively(GO_Options, "IT").SetActive(lang == "IT");
			ProfileManager.FindObjectRecursively(GO_Options, "PT").SetActive(lang == "PT");
			ProfileManager.FindObjectRecursively(GO_Options, "RU").SetActive(lang == "RU");
			ProfileManager.FindObjectRecursively(GO_Options, "TR").SetActive(lang == "TR");

			GO_Options.SetActive(true);

		}

		public void HideOptions()
		{
			GO_Options.SetActive(false);
		}

		public void ShowLanguages()
		{
			// An open panel is left as it is, so the listeners below are only rewired when the
			// panel opens.
			if (GO_Languages.activeSelf)
			{
				return;
			}

			Log.w("ShowLanguages ...", 2);
			GO_Languages.SetActive(true);
			// Options are closed so the two panels are not shown together.
			HideOptions();

			// AR
            GameObject go = ProfileManager.FindObjectRecursively(GO_Languages, "AR");
            // RemoveAllListeners clears only listeners added at runtime, not those set in the
            // Inspector; without it each reopening would add another handler and one press would
            // call SetLanguages several times.
            go.GetComponent<Button>().onClick.RemoveAllListeners();
			go.GetComponent<Button>().onClick.AddListener(
				delegate {
                        SetLanguages("AR");
                    }
			);

            // DE
            go = ProfileManager.FindObjectRecursively(GO_Languages, "DE");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(
				delegate {
					SetLanguages("DE");
				}
			);

            // EN
            go = ProfileManager.FindObjectRecursively(GO_Languages, "EN");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(
				delegate {
					SetLanguages("EN");
				}
			);

            // ES
            go = ProfileManager.FindObjectRecursively(GO_Languages, "ES");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(
				delegate {
					SetLanguages("ES");
				}
			);

            // FR
            go = ProfileManager.FindObjectRecursively(GO_Languages, "FR");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(
				delegate {
					SetLanguages("FR");
				}
			);

            // IT
            go = ProfileManager.FindObjectRecursively(GO_Languages, "IT");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(
				delegate {
					SetLanguages("IT");
				}
			);

            // PT
            go = ProfileManager.FindObjectRecursively(GO_Languages, "PT");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(
				delegate {
					SetLanguages("PT");
				}
			);


            // RU
            go = ProfileManager.FindObjectRecursively(GO_Languages, "RU");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(
				delegate {
					SetLanguages("RU");
				}
			);

            // TR
            go = ProfileManager.FindObjectRecursively(GO_Languages, "TR");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(
				delegate {
					SetLanguages("TR");
				}
			);

		}

		//Active button if selected
		public void ButtonGroup(Button b)
		{
			// The parent's children include b itself and nested buttons; inactive ones are skipped
			// by GetComponentsInChildren's default.
			foreach (var button in b.transform.parent.GetComponentsInChildren<Button>())
				button.interactable = true;

			// The chosen button ends non-interactable, which marks it as selected while its
			// siblings stay clickable.
			b.interactable = false;
		}

		//Change in-game window, enabling the requested panel
		public void ChangeWindow(int id)
		{
			// Plays sound index 44 and shows the panel without hiding the others, unlike
			// WaitForChange.
			SoundManager.Instance.play(44);
			MenuPanels[id].SetActive(true);
		}

		// Called from buttons
		public void GameMode(int typ)
		{
			// Every game-mode button lands on panel 3 through ChangeWindow, so its sound plays
			// too.
			ChangeWindow(3);
		}

		public void CallRate()
		{
		}

		public void OnExit()
		{
			Log.w("Exit, bye ...", 4);
			// Disconnecting comes first so the server is told before the process ends;
			// Application.Quit has no effect in the Editor.
			Network.DisConnectServer();
			Application.Quit();
		}

		public void OnConditionsAccept()
		{
			Log.w("OnConditionsAccept ...", 4);
			// Stored in Config so Start skips the terms panel on later launches, and in
			// ProfileManager for this session.
			Config.Set("ConditionsAccept", "Yes");
			ProfileManager.ConditionsAccept = "Yes";
			GO_Conditions.SetActive(false);
		}


		public void GoLobby(int c)
		{
			Log.w("GoLobby " + c, 6);
			SoundManager.Instance.play(22);
			// Turning single mode off makes Network send S, R and P messages to the server instead
			// of handling them in-process.
			DataManager.isSingleMode = false;
			DataManager.typeGame = (GameCode)c;
			// c also indexes gameNames, so it must be a valid index there as well as a GameCode
			// value.
			Analytics.CustomEvent(DataManager.gameNames[c]);
			LoadAnimator.gameObject.SetActive(true);
			ProfileManager.room_id = 0;
			ProfileManager.GoToScene("Lobby");
		}

		IEnumerator GetNbMessages()
		{
			// The delay grows by one second per loop: the first request comes after 5 s, then the
			// waits are 11, 12, 13 s and so on.
			int i = 10;
			yield return new WaitForSeconds(5);
			while (true)
			{
				// Connected or any higher status; while offline the loop only waits and sends
				// nothing.
				if (Network.ConnectionStatus >= Network.NetworkStatus.Connected)
				{
					Log.w("GetNbMessages ... ", 3);
					MessageStruct m = new MessageStruct();
					// Network never routes F in-process, so this request goes over the network
					// even in single mode.
					m.Dest = "F";
					m.CodeMsg = "CGETNB";
					m.PlayerSender = ProfileManager.player.profile.Id;
					m.PlayerTarget = -99;
					Network.SendMsg(m);
				}

				yield return new WaitForSeconds(++i);
			}
		}

		public void ShowNbMessage(int nb)
		{
			Log.w("ShowNbMessage nb=" + nb, 3);
			// Zero hides the badge; any other value, negative included, is shown as text.
			if (nb == 0)
			{
				GO_NbMessages.SetActive(false);
				return;
			}
			GO_NbMessages.SetActive(true);
			ProfileManager.FindObjectRecursively(GO_NbMessages, "TXT").GetComponent<Text>().text = ""+nb;
		}


		IEnumerator WaitForLoad()
		{
			// Length is the count of clip infos on layer 0, so one playing clip means a 1-second
			// wait before the scene change.
			float length = LoadAnimator.GetCurrentAnimatorClipInfo(0).Length;
			yield return new WaitForSeconds(length);
			ProfileManager.GoToScene("Game");
		}

		/// <summary>
		/// Same wait as WaitForLoad, ending in the Lobby scene.
		/// </summary>
		IEnumerator WaitForLoad2()
		{
			float length = LoadAnimator.GetCurrentAnimatorClipInfo(0).Length;
			yield return new WaitForSeconds(length);
			ProfileManager.GoToScene("Lobby");
		}


		IEnumerator WaitForChange(int id)
		{
			// After a 0.4 s delay every panel is hidden and only id is shown.
			yield return new WaitForSeconds(0.4f);
			SoundManager.Instance.play(44);
			for (int i = 0; i < MenuPanels.Length; i++)
			{
				MenuPanels[i].SetActive(false);
			}
			MenuPanels[id].SetActive(true);
		}

		//Simple function to call a URL
		public void OpenUrl(string url)
		{
			Application.OpenURL(url);
		}

		public void RefreshScreen()
		{
			// Stops every coroutine on this behaviour, including the message poll and any pending
			// WaitFor scene change, then restarts the poll with its 5 s first delay.
			StopAllCoroutines();
			StartCoroutine(GetNbMessages());
			for(int i=0; i<RefreshScreenObjects.Length; i++)
			{
				// The animations run on this behaviour, so the next RefreshScreen stops them too.
				StartCoroutine(RefreshScreenObjects[i].GetComponent<AnimateCards>().Animate());
			}
		}

		/// <summary>
		/// Only builds the coroutine; a caller must pass it to StartCoroutine. After 0.7 s the
		/// scale becomes (x, y, 1).
		/// </summary>
		public IEnumerator SetScaleCoroutine(GameObject obj, float x, float y)
		{
			Log.w("SetScaleCoroutine 1...", 2);
			yield return new WaitForSeconds(0.7f);

			Log.w("SetScaleCoroutine 2...", 2);
			obj.transform.localScale = new Vector3(x, y, 1);
		}


		public static void GoToLeaderboard()
		{
			// Initiating and Offline both count as not connected, and the call then does nothing.
			if (Network.isConnected() == false) return;

			ProfileManager.GoToScene("Leaderboard");
		}

		public static void GoToFreinds()
		{
			if (Network.isConnected() == false) return;

			ProfileManager.GoToScene("Freinds");
		}

		public static void GoToChat()
		{
			if (Network.isConnected() == false) return;

			ProfileManager.GoToScene("Chat");
		}
		public static void GoToHelp(int scope)
		{
			// No connection check here; scope is stored as the game type before Help loads.
			DataManager.typeGame = (GameCode)scope;
			ProfileManager.GoToScene("Help");
		}

        public void OpenPolicyLink()
        {
            Application.OpenURL("http://cardgames.example/policy.html");
		}
	}
}

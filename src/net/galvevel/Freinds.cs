/*
 * Runs a friends screen in Unity. On start it connects through Network and asks the server for the
 * player's friend list. Each frame it polls the shared received-message queue for an "FFSEARCH"
 * reply, whose text is split on "/" and "*" into one prefab row per entry. SearchFreinds picks a
 * tab and sets the scope sent with each request. Row buttons edit a friend's status or like count
 * locally, flag the entry and set isAnyChange, which makes Update swap the navigation buttons for
 * Save and Cancel. Saving sends only the flagged entries as "FFSAVE" and reloads the friends tab,
 * while cancelling just reloads it.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;
using WebSocketSharp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; // Pour UnityEvent
using UnityEngine.Networking;


namespace net.galvevel
{
    public class Freinds : MonoBehaviour
    {
        public GameObject prefab; // Assigner le préfabriqué dans l'éditeur
        public Transform prefab_parent; // Assigner le préfabriqué dans l'éditeur

       /// <summary>
       /// Row objects kept in step with ListFreinds, so the same index refers to the same row in
       /// both lists. Buttons and the edit methods rely on that position.
       /// </summary>
       [SerializeField] private List<GameObject> prefabInstances = new List<GameObject>();
       /// <summary>
       /// Entries are changed in place through the list indexer (for example, isUpdates and
       /// NbLike), which C# only allows when FreindStruct is a reference type. So each edit changes
       /// the stored object itself.
       /// </summary>
       [SerializeField] private List<FreindStruct> ListFreinds = new List<FreindStruct>();

       /// <summary>
       /// Set in Awake. If several instances exist, the one that wakes last is kept.
       /// </summary>
       public static Freinds Instance;

        GameObject Canvas;
        GameObject GO_FreindsPar;
        GameObject GO_Wait;

        GameObject GO_Save;
        GameObject GO_Cancel;
        GameObject GO_Home;

        /// <summary>
        /// Sent as i2 with every FFSEARCH request, so the server reply depends on the tab chosen
        /// last.
        /// </summary>
        public int scope = 1; //1: mes amis, 2: à connaitre, 3: trouver dans la base, 4: des joueurs rencontrés lors des parties

        void Awake()
        {
            Instance = this;
        }


        // Start is called before the first frame update
        void Start()
        {
            // Every screen object is looked up under "Canvas" once here. Update and the other
            // methods use these references without checking them, so all of them must exist in the
            // scene.
            Canvas = GameObject.Find("Canvas");
            GO_FreindsPar = ProfileManager.FindObjectRecursively(Canvas, "FreindsPar");  
            GO_Wait = ProfileManager.FindObjectRecursively(Canvas, "Wait");  

            GO_Save = ProfileManager.FindObjectRecursively(Canvas, "SaveButton");  
            GO_Cancel = ProfileManager.FindObjectRecursively(Canvas, "CancelButton");
            GO_Home = ProfileManager.FindObjectRecursively(Canvas, "HomeButton");  

            // The wait indicator stays visible until FreindsListShow handles a reply and hides it.
            GO_Wait.SetActive(true);
            ProfileManager.init();
            Network.ConnectServer();
            // The first request asks for the friends tab right after the connection call. The
            // reply is picked up later by DoReceivedMessage in Update.
            SearchFreinds(1);
        }

       // Mise à jour de la tâche
        void Update()
        {
            // Incoming replies are handled before the button visibility is refreshed, so rows and
            // button states change in the same frame.
            DoReceivedMessage();
            ProfileManager.Update();

            // While edits are unsaved, Save and Cancel are shown and the tab bar and Home are
            // hidden. This stops the user from switching tabs or leaving the screen without
            // choosing one of the two.
            GO_Save.SetActive(isAnyChange);
            GO_Cancel.SetActive(isAnyChange);
            GO_FreindsPar.SetActive(!isAnyChange);
            GO_Home.SetActive(!isAnyChange);
        }



        public void DoReceivedMessage()
        {
            // One MessageStruct is reused. Each loop pass fills it from the next raw string.
            MessageStruct tmp = new MessageStruct();
            for (int i = 0; i < Network.listReceivedMessage.Count; i++)
            {
                // Messages are scanned in arrival order; the first one that fails to deserialize
                // is dropped from the shared queue (no screen can read it) and the scan stops for
                // this frame.
                string rawMessage = Network.listReceivedMessage[i];
                if (!tmp.DeSerialize(rawMessage))
                {
                    Log.w("Freinds Received Msg ignored" + rawMessage, 5);
                    Network.listReceivedMessage.RemoveAt(i);
                    return;
                }
                // At most one FFSEARCH reply is consumed per frame. Messages with any other code
                // stay in the shared queue for other consumers, and the loop moves past them.
                // Returning right after RemoveAt also avoids reading the shifted list.
                if (tmp.CodeMsg == "FFSEARCH")
                {
                    Log.w("Lobby - " + Consts.GetName(tmp.CodeMsg), 3);
                    Network.listReceivedMessage.RemoveAt(i);
                    Log.w("Reçu EV_FREIND_SEARCH " + tmp.s1,4);
                    FreindsListShow(tmp.s1);
                    return;
                }               
            }
        }


        public void SendFreindsRequest( string filtre = "" , string filtre2 = "")
        {
            // The rows and ListFreinds are cleared before sending. This way the reply starts from
            // empty lists, which the row indexes in FreindsListShow depend on.
            FreindsListInit();
            // The room id comes from ProfileManager. The sender id appears both as PlayerSender
            // and as i1, and filtre and filtre2 travel in s1 and s2.
            Network.SendMsg(new MessageStruct
            {
                RoomId = ProfileManager.room_id,
                Dest = "F",
                CodeMsg = "FFSEARCH",
                PlayerSender = ProfileManager.player.profile.Id,
                PlayerTarget = -99,
                i1 = ProfileManager.player.profile.Id,
                i2 = scope,
                s1 = filtre,
                s2 = filtre2
            });
        }


        public void SearchFreinds(int typ)
        {
            GameObject go;

            // A colour string that fails to parse falls back to white, so the tabs always get some
            // colour.
            Color defaultColor = ColorUtility.TryParseHtmlString("#BF9819", out Color color) ? color : Color.white;
            Color activeColor = ColorUtility.TryParseHtmlString("#1C7358", out color) ? color : Color.white;          

            // scope is stored before any request goes out, because SendFreindsRequest reads it.
            // For tab 3, the later filtered search reuses the value 3 set here.
            scope = typ;
            Log.w("SearchFreinds Type==" + typ.ToString(),2);
            FreindsListInit();

            go = ProfileManager.FindObjectRecursively(GO_FreindsPar, "PanelSearch");
            // Only the search tab shows the search panel. That tab sends nothing until
            // SearchFreindsFiltre is called with text.
            if(typ == 3)
            {
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }

            // Only the tab matching typ gets the active colour. A typ outside 1 to 4 leaves all
            // four tabs in the default colour and sends no request.
            go = ProfileManager.FindObjectRecursively(GO_FreindsPar, "MyFreinds"); go.GetComponent<Image>().color = (typ == 1) ? activeColor : defaultColor;
            go = ProfileManager.FindObjectRecursively(GO_FreindsPar, "Unlike"); go.GetComponent<Image>().color = (typ == 2) ? activeColor : defaultColor;
            go = ProfileManager.FindObjectRecursively(GO_FreindsPar, "Search"); go.GetComponent<Image>().color = (typ == 3) ? activeColor : defaultColor;
            go = ProfileManager.FindObjectRecursively(GO_FreindsPar, "PlayedWith"); go.GetComponent<Image>().color = (typ == 4) ? activeColor : defaultColor;

            if(typ==1 || typ==2)
            {
                SendFreindsRequest();
            }

            // The played-with tab sends the stored "PlayedWith" string as the second filter. If
            // nothing is stored, no request is made and the list stays empty.
            if(typ == 4)
            {
                // Recherche des freinds jouées
                string PlayedWith = Config.GetString("PlayedWith", "");
                if (PlayedWith != "")
                {
                    SendFreindsRequest( "" , PlayedWith);
                }
                else
                {
                    FreindsListInit();
                }
            }

        }       

        public void SearchFreindsFiltre()
        {
            Color defaultColor = ColorUtility.TryParseHtmlString("#BF9819", out Color color) ? color : Color.white;
            Color activeColor = ColorUtility.TryParseHtmlString("#1C7358", out color) ? color : Color.white;          
             Log.w("SearchFreindsFiltre Type=3",2);
            // The text is read from the input field each time. There is no separate cached copy.
            string search = ProfileManager.FindObjectRecursively(GO_FreindsPar, "SearchText").GetComponent<TMP_InputField>().text;

            // An empty search sends nothing. The list cleared when the tab was chosen stays empty.
            if ( search.Length < 1) return;


            // The typed text goes out as s1, together with the scope set when the tab was picked.
            SendFreindsRequest(search,"");
        }



        /// <summary>
        /// Clears both parallel lists together so their indexes stay aligned. Unity's Destroy
        /// removes the row objects at the end of the frame, not right away.
        /// </summary>
        public void FreindsListInit()
        {
            foreach (var instance in prefabInstances)
            {
                Destroy(instance);
            }

            prefabInstances.Clear(); // Vider la liste des instances 
            ListFreinds.Clear(); // Vider la liste des freinds   
        }

        /// <summary>
        /// The string holds rows separated by "/", each with fields separated by "*". Every
        /// non-empty row must have at least twelve fields, because parts[11] is always read.
        /// Example: "5*n*f*l*p*t*a*c*12*1*40*x" gives IdFreind 5, IdPlayer 12, Status 1 and NbLike
        /// 40.
        /// </summary>
        public void FreindsListShow(string Freinds)
        {            
            string separator = "*";
            string delimiter = "/";
            int nb = 0;

            // Diviser la chaîne en composants individuels
            string[] rows = Freinds.Split(new[] { delimiter }, StringSplitOptions.None);
             Log.w("FreindsListShow NbLignes=" + rows.Length.ToString(), 2);
            for( int i=0;i< rows.Length;i++)
            {
                string ligne = rows[i].Trim();
                // Empty rows, such as the one left after a trailing "/" or from an empty reply,
                // are skipped and do not advance nb.
                if(!string.IsNullOrEmpty(ligne))
                {
                    // Diviser la ligne en composants individuels
                    string[] parts = ligne.Split(separator[0]);

                    // int.TryParse puts 0 in its out value when parsing fails. A non-numeric id,
                    // status or like count therefore becomes 0.
                    int p_IdFreind = 0;    int.TryParse(parts[0], out int result1);                     p_IdFreind = result1;
                    string p_NickName = parts[1];
                    string p_FirstName = parts[2];
                    string p_LoginName = parts[3];
                    string p_PictureName = parts[4];
                    string p_PictureType = parts[5];
                    string p_CountryLetter = parts[6];
                    string p_CountryName = parts[7];

                    // The starting value of -1 is always overwritten, so an IdPlayer that fails to
                    // parse ends up as 0, not -1.
                    int p_IdPlayer = -1;        int.TryParse(parts[8], out int result4);         p_IdPlayer = result4;
                    int p_Status = 0;        int.TryParse(parts[9], out int result5);         p_Status = result5;
                    int p_NbLike = 0;        int.TryParse(parts[10], out int result6);         p_NbLike = result6;
                    string p_AssociateBase = parts[11];         


                            // nb counts the rows built so far, so row k gets ligne k. The handlers
                            // subtract 1 to index prefabInstances and ListFreinds. This only works
                            // if both lists were empty when the call began.
                            nb++;
                            // Each row gets its own wrapper object, so every button lambda
                            // captures that row's index and not a value shared by all rows.
                            ButtonParamWrapper paramWrapper = new ButtonParamWrapper();
                            paramWrapper.ligne = nb;


                        GameObject instance = Instantiate(prefab, prefab_parent);
                        prefabInstances.Add(instance);

                        // Ajouter le freind à la liste des freinds
                        FreindStruct freind = new FreindStruct();
                        freind.IdPlayer = p_IdPlayer;
                        freind.IdFreind = p_IdFreind;
                        freind.Status = p_Status;
                        freind.NbLike = p_NbLike;
                        freind.NickName = p_NickName;
                        freind.PictureType = p_PictureType;
                        freind.PictureName = p_PictureName;
                        ListFreinds.Add(freind);



                        // AvatarCircle
                        GameObject AvatarCircle = ProfileManager.FindObjectRecursively(instance, "AvatarCircle");
                        GameObject AvatarImage1 = ProfileManager.FindObjectRecursively(AvatarCircle, "Avatar");
                        GameObject AvatarImage = ProfileManager.FindObjectRecursively(AvatarImage1, "Image");
                        PictureManager pm = AvatarImage.GetComponent<PictureManager>();                

                        if (pm == null)
                        {
                            Log.w("GetComponent PictureManager not found",5);
                        }
                        pm.SetPicture(p_PictureType, p_PictureName);

                        // Drapeau
                        string picture_letter = parts[6]; // *FlagLetter
                        GameObject Flag = ProfileManager.FindObjectRecursively(AvatarCircle, "Flag");
                        if (Flag != null)
                        {
                            // An empty country letter hides the flag. Any exception while setting
                            // the flag picture is swallowed so the rest of the row is still filled
                            // in.
                            if (picture_letter != "")
                            {
                                try
                                {
                                    PictureManager FlagManager = Flag.GetComponent<PictureManager>();
                                    FlagManager.SetPicture("Flag", picture_letter);
                                }
                                catch
                                {

                                }
                            }
                            Flag.SetActive(picture_letter != "");
                        }


                        // PlayerName
                        GameObject PlayerName = ProfileManager.FindObjectRecursively(instance, "PlayerName");
                        PlayerName.GetComponent<Text>().text = p_FirstName + " "+ p_LoginName;
         
                        // Nickname
                        GameObject Nickname = ProfileManager.FindObjectRecursively(instance, "Nick_Name");
                        Nickname.GetComponent<Text>().text = p_NickName;
            
 
                        // Status                        
                        GameObject ButtonAddFreind = ProfileManager.FindObjectRecursively(instance, "ButtonAddFreind");
                        // A positive status shows the add button in red, and zero or below shows
                        // it grey. FreindModifiyStatus uses the same rule after a toggle.
                        ButtonAddFreind.GetComponent<Image>().color = (p_Status > 0) ? Color.red : Color.gray;
                        // Listeners carried over from the prefab are removed first, so a click
                        // only runs the handler bound for this row.
                        ButtonAddFreind.GetComponent<Button>().onClick.RemoveAllListeners();
                        ButtonAddFreind.GetComponent<Button>().onClick.AddListener(() => FreindModifiyStatus(paramWrapper.ligne - 1));

                        // Like
                        GameObject ButtonLike = ProfileManager.FindObjectRecursively(instance, "ButtonLike");
                        ButtonLike.GetComponent<Button>().onClick.RemoveAllListeners();
                        // Like adds 1, UnLike subtracts 1 and UnLike2 subtracts 10. All three go
                        // through FreindModifiyNbLike and its clamp.
                        ButtonLike.GetComponent<Button>().onClick.AddListener(() => FreindModifiyNbLike(paramWrapper.ligne - 1, 1));

                        // Unlike
                        GameObject ButtonUnLike = ProfileManager.FindObjectRecursively(instance, "ButtonUnLike");
                        ButtonUnLike.GetComponent<Button>().onClick.RemoveAllListeners();
                        ButtonUnLike.GetComponent<Button>().onClick.AddListener(() => FreindModifiyNbLike(paramWrapper.ligne - 1, -1));

                       // Unlike2
                        GameObject ButtonUnLike2 = ProfileManager.FindObjectRecursively(instance, "ButtonUnLike2");
                        ButtonUnLike2.GetComponent<Button>().onClick.RemoveAllListeners();
                        ButtonUnLike2.GetComponent<Button>().onClick.AddListener(() => FreindModifiyNbLike(paramWrapper.ligne - 1, -10));
                        
                        GameObject ButtonChat = ProfileManager.FindObjectRecursively(instance, "ButtonChat");
                        ButtonChat.GetComponent<Button>().onClick.RemoveAllListeners();
                        ButtonChat.GetComponent<Button>().onClick.AddListener(() => FreindChat(paramWrapper.ligne - 1));
                        
                       // Like
                        GameObject NB = ProfileManager.FindObjectRecursively(instance, "NB");
                        NB.GetComponent<Text>().text = p_NbLike.ToString();
             
                        // Activation de l'instance
                        instance.SetActive(true);

                        
                }
            }

            // The wait indicator is hidden even when the reply contained no rows.
            GO_Wait.SetActive(false);            
        }

         
        /// <summary>
        /// The chosen friend's id, nickname and avatar are copied into the shared
        /// ProfileManager.FreindMessage before the scene changes to "Chat", where they can be read
        /// from there.
        /// </summary>
        public void FreindChat(int idx_freind)
        {
            ProfileManager.FreindMessage.IdSender = ProfileManager.player.profile.Id;
            ProfileManager.FreindMessage.IdTarget = ListFreinds[idx_freind].IdFreind;
        
            ProfileManager.FreindMessage.NickName = ListFreinds[idx_freind].NickName;
            ProfileManager.FreindMessage.PlayerAvatarType = ListFreinds[idx_freind].PictureType;
            ProfileManager.FreindMessage.PlayerAvatarFileName = ListFreinds[idx_freind].PictureName;

            ProfileManager.GoToScene("Chat");                 
        }

        /// <summary>
        /// Toggles status between 0 and 1 and moves the like count by 100, then clamps it. Example:
        /// status 0 with 950 likes becomes status 1 with 1050, clamped to 999. Toggling back then
        /// gives 899, so a double toggle can lose likes.
        /// </summary>
        public void FreindModifiyStatus(int idx_freind)
        {
            GameObject T = prefabInstances[idx_freind];
            // Tints the row's root Image to mark it as edited. The tint stays until the list is
            // rebuilt by Save or Cancel.
            ChangeColor(T);
             GameObject ButtonAddFreind = ProfileManager.FindObjectRecursively(T, "ButtonAddFreind");
            // This flag is the only thing SaveFreinds uses to decide which entries to send.
            ListFreinds[idx_freind].isUpdates = true;       // Demande de mise à jour pour ce freind
            if(ListFreinds[idx_freind].Status >0)
            { 
                ListFreinds[idx_freind].Status = 0;
                ListFreinds[idx_freind].NbLike -=100;
            }
            else
            {
                ListFreinds[idx_freind].Status = 1;
                ListFreinds[idx_freind].NbLike +=100;
            }
            ButtonAddFreind.GetComponent<Image>().color = (ListFreinds[idx_freind].Status > 0) ? Color.red : Color.gray;

            ListFreinds[idx_freind].NbLike = ControleNbLike(ListFreinds[idx_freind].NbLike);

            // Like
            GameObject NB = ProfileManager.FindObjectRecursively(T, "NB");
            NB.GetComponent<Text>().text = ListFreinds[idx_freind].NbLike.ToString();
            // Tells Update to show Save and Cancel from the next frame on.
            isAnyChange=true;             
        }

        public void ChangeColor(GameObject go)
        {
            Color color;
            Color defaultColor = ColorUtility.TryParseHtmlString("#A2862F", out color) ? color : Color.white;
            go.GetComponent<Image>().color = defaultColor;            
        }
        /// <summary>
        /// Keeps like counts between -100 and 999 inclusive. Example: 1050 becomes 999 and -105
        /// becomes -100.
        /// </summary>
        public int ControleNbLike(int n)
        {
            if(n>999) n=999;
            if(n<-100) n = -100;
            return n;            
        }

        /// <summary>
        /// nb is the signed step from the row buttons. Example: -95 with a step of -10 gives -105,
        /// which is clamped to -100 and shown on the row.
        /// </summary>
        public void FreindModifiyNbLike(int idx_freind, int nb)
        {
            GameObject T = prefabInstances[idx_freind];
            ChangeColor(T);
            GameObject ButtonAddFreind = ProfileManager.FindObjectRecursively(T, "ButtonAddFreind");
            ListFreinds[idx_freind].isUpdates = true;       // Demande de mise à jour pour ce freind
            ListFreinds[idx_freind].NbLike+=nb;
            ListFreinds[idx_freind].NbLike = ControleNbLike(ListFreinds[idx_freind].NbLike);

  
            // Like
            GameObject NB = ProfileManager.FindObjectRecursively(T, "NB");
            NB.GetComponent<Text>().text = ListFreinds[idx_freind].NbLike.ToString();

            isAnyChange = true;             
        }
       

        /// <summary>
        /// Set by both edit methods and cleared only by SaveFreinds and CancelButton. Update reads
        /// it every frame.
        /// </summary>
        private bool isAnyChange = false;

        public void SaveFreinds()
        {
            string list = "";
            string separator = "*";
            string delimiter= "/";
            Log.w("SaveFreinds ", 2);
            int nb = 0;
            for ( int i=0;i<ListFreinds.Count;i++)
            {
               if(ListFreinds[i].isUpdates)
                {
                    ListFreinds[i].isUpdates = false;
                    if(list!="")
                    {
                        list += delimiter;
                    }
                    FreindStruct f = ListFreinds[i];
                    list += ProfileManager.player.profile.Id.ToString() +separator+ f.IdFreind.ToString() +separator+ f.Status.ToString() +separator+ f.NbLike.ToString()+separator;
                    nb++;
                }
            };
            // If no entry is flagged, nothing is sent and isAnyChange is left as it is.
            if (list =="") return;

            Log.w("SaveFreinds Nb=" + nb.ToString() + "   S=" + list,3);
            // Unlike the search request, this message uses room id 0 and sets no scope.
            Network.SendMsg(new MessageStruct
            {
                RoomId = 0,
                Dest = "F",
                CodeMsg = "FFSAVE",
                PlayerSender = ProfileManager.player.profile.Id,
                PlayerTarget = -99,
                i1 = ProfileManager.player.profile.Id,
                s1 = list
            });
            isAnyChange = false;
            // Reloading the friends tab clears the rows, which removes the edit tints and shows
            // the values the server has after the save.
            SearchFreinds(1);
        }

        public void CancelButton()
        {
            Log.w("CancelButton ", 2);
            // Local edits are dropped because the reload clears ListFreinds and rebuilds it from
            // the server's reply. Nothing is sent.
            isAnyChange = false;
            SearchFreinds(1);
        }

        public void GoToPreviousScreen()
        {
            Log.w("GoToPreviousScreen "+ProfileManager.PreviousScreen, 2);
            // Edits that were not saved are not sent before leaving the screen.
            ProfileManager.GoToScene(ProfileManager.PreviousScreen);  
        }



    }

}

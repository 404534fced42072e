/*
 * Drives the help screen for three card games. On start it looks up the canvas parts, loads the
 * current user profile, connects to the server and picks the help page from the game type in
 * DataManager. GoHelp tints the three filter buttons, shows only the matching help content and
 * scrolls back to the top; it can also be called from the filter buttons. Update keeps
 * ProfileManager ticking every frame.
 */
using UnityEngine;
using net.galvevel;
using UnityEngine.UI;
using System;

namespace net.galvevel
{
public class Help : MonoBehaviour
{
    public GameObject prefab; 
    public Transform prefab_parent; 

	public static Help Instance;
		
	GameObject            Canvas;
	GameObject            GO_FiltrePanel;
	GameObject            GO_Home;
    GameObject            go_MenuContainer;



    /// <summary>
    /// Selected help page: 1, 2 or 3. Start picks it from the game400 and gameTarneeb codes, with 3
    /// for any other game.
    /// </summary>
    public int scope=1;

	void Awake(){
       // Set in Awake so other scripts can reach this screen through Instance before the Start
       // methods run.
       Instance = this;
	}

	void Start() {
		Canvas   = GameObject.Find("Canvas");
		GO_FiltrePanel      = ProfileManager.FindObjectRecursively(Canvas, "FiltrePanel");
		GO_Home             = ProfileManager.FindObjectRecursively(Canvas, "HomeButton");
        go_MenuContainer    = ProfileManager.FindObjectRecursively(Canvas, "MenuContainer");


		ProfileManager.init();// Récupère les informations utilisateur en cours

        Network.ConnectServer();

        // Set scope
        if(DataManager.typeGame==GameCode.game400) 
			scope=1;
       	else if(DataManager.typeGame==GameCode.gameTarneeb) 
			scope=2;
		else 
			scope=3;

        GoHelp(scope);
	}
        
    /***************************************************
    // Routine  IHM
    ***************************************************/
	void Update () {
		ProfileManager.Update();
	}




    public void GoHelp(int typ) { 
        Color c1, c2;  
        // Selected buttons get c2 and the others c1. If a hex string fails to parse, that color
        // falls back to white.
        c1 = ColorUtility.TryParseHtmlString("#BF9819", out c1) ? c1 : Color.white;
        c2 = ColorUtility.TryParseHtmlString("#1C7358", out c2) ? c2 : Color.white;


        scope=typ;
        Log.w("GoHelp Type=="+typ, 2);

 		// Exactly one button gets the selected color for typ 1 to 3; for typ 2, Tarneeb gets c2
 		// while 400 and Leekha keep c1. A typ outside 1..3 leaves all three unselected and hides
 		// all three help contents.
 		ProfileManager.FindObjectRecursively(GO_FiltrePanel, "400").GetComponent<Image>().color     =  typ==1 ? c2 : c1;
 		ProfileManager.FindObjectRecursively(GO_FiltrePanel, "Tarneeb").GetComponent<Image>().color =  typ==2 ? c2 : c1;
 		ProfileManager.FindObjectRecursively(GO_FiltrePanel, "Leekha").GetComponent<Image>().color  =  typ==3 ? c2 : c1;

        ProfileManager.FindObjectRecursively(go_MenuContainer, "400_en").SetActive(scope==1);
        ProfileManager.FindObjectRecursively(go_MenuContainer, "Tarneeb_en").SetActive(scope==2);
        ProfileManager.FindObjectRecursively(go_MenuContainer, "Leekha_en").SetActive(scope==3);


        // Resetting the content's anchored position puts the newly shown page at its top instead
        // of where the previous page was scrolled.
        ScrollToStart(go_MenuContainer);
    }






	public void GoToPreviousScreen() {	
		Log.w("GoToPreviousScreen "+ProfileManager.PreviousScreen, 2);	
	    ProfileManager.GoToScene(ProfileManager.PreviousScreen);
    }

    public void ScrollToStart(GameObject menuContainer) {
        var content = menuContainer.GetComponent<RectTransform>();
        content.anchoredPosition = Vector2.zero;
    }
    
}
} // end namespace

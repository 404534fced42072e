// The scenes' blank objects, one table a scene: names, components, Inspector fields. No logic.
// Line format (read by Host.Build): [2 spaces a level][-]Name[: Component ... +Part][ | field=value ...]
// "-" = starts inactive, "+Part" = the part's lines as children, "@Part" = a prefab asset built from
// a part, "Type*N" = N blank assets, "a,b" = an array; a name is looked up among the object's
// children first, then in the whole scene.
using System.Collections.Generic;

/// <summary>
/// Host uses these tables as data only. Host.Start hands BuildOrder to the engine as the build
/// settings and registers one Resources factory per Prefabs name. Host.LoadScene builds
/// Tables[name], and Program accepts only a scene name that is a key of Tables. Each Prefabs name
/// must also be a key of Parts, or Host.Start throws at Scenes.Parts[p].
/// </summary>
public static class Scenes
{
    // Build settings: SceneManager.LoadScene(int) and the Loading scene's LoadSceneAsync(1) use these indices.
    public static readonly string[] BuildOrder = { "Loading", "Menu", "Lobby", "Game", "Leaderboard", "Freinds", "Chat", "Help" };

    // Resources.Load("Prefabs/" + name) gets a new copy of the part of that name.
    public static readonly string[] Prefabs = { "RegisterSignUp", "RegisterLogIn", "ModalMessage", "AvatarPopup", "OverlayText1", "OverlayCircle", "OverlayImage1" };

    /// <summary>
    /// Host.Expand splices a part in at "+Part". After a named line it goes one level deeper, as
    /// children: "Star1: Image +Star" puts StarImage and Text under Star1. On a line holding only
    /// "+Net" at indent 2, its lines stay at indent 2, as siblings under Canvas. Parts nest (Room,
    /// Seat, Stars, Star), and expansion recurses, so a part must never include itself, even
    /// indirectly. Several copies share names, so "stars=Star1,...,Star5" relies on Resolve
    /// preferring the setter's own children: each GradeLevel gets its own five stars.
    /// </summary>
    public static readonly Dictionary<string, string> Parts = new Dictionary<string, string>
    {
        ["Bar"] = @"
Value: Text
Progress Bar
  BarLevel: Image",
        ["Stars"] = @"
Star1: Image +Star
Star2: Image +Star
Star3: Image +Star
Star4: Image +Star
Star5: Image +Star",
        ["Star"] = @"
StarImage: Image
Text: Text",
        ["Grade"] = @"
GradeLevel: StarProgress +Stars | stars=Star1,Star2,Star3,Star4,Star5",
        ["Profile"] = @"
PlayerNickName: Text
ID: Text
Name: Text
Mail: Text
TotalGames: ProgressBarAnimation +Bar
WonGames: ProgressBarAnimation +Bar
LostGames: ProgressBarAnimation +Bar
GradeLevel: StarProgress +Stars | stars=Star1,Star2,Star3,Star4,Star5
Avatar: Image
  Image: RawImage PictureManager
  Flag: RawImage PictureManager",
        ["Langs"] = @"
AR: Button
DE: Button
EN: Button
ES: Button
FR: Button
IT: Button
PT: Button
RU: Button
TR: Button",
        ["Net"] = @"
NetworkStatus: Image
-NetworkErr
  Text: Text",
        ["FSX"] = @"
FSX1: AudioSource
FSX2: AudioSource
FSX3: AudioSource",
        // A seat of a Lobby room (ProfileManager.RoomSetAvatarCoroutine)
        ["Seat"] = @"
Avatar: Image
  Image: RawImage PictureManager
  Join
NickName: Text
Flag: RawImage PictureManager
Flag_AI
GradeLevel: StarProgress +Stars | stars=Star1,Star2,Star3,Star4,Star5
ScoreBare: ProgressBarAnimation +Bar
Timer",
        ["Room"] = @"
GameNameText: Text
AvatarsGroup
  AvatarCircle1: Toggle +Seat
  AvatarCircle2: Toggle +Seat
  AvatarCircle3: Toggle +Seat
  AvatarCircle4: Toggle +Seat",
        ["LeaderRow"] = @"
LeaderRow: Image
  AvatarCircle
    Avatar: Image
      Image: RawImage PictureManager
    NickName: Text
    Flag: RawImage PictureManager
    GradeLevel: StarProgress +Stars | stars=Star1,Star2,Star3,Star4,Star5
  BcgkPanel
  BcgkPanel2
  Position
  Position2
  PositionText: Text
  Bar: ProgressBarAnimation +Bar",
        ["FreindRow"] = @"
FreindRow: Image
  AvatarCircle
    Avatar: Image
      Image: RawImage PictureManager
    Flag: RawImage PictureManager
  PlayerName: Text
  Nick_Name: Text
  ButtonAddFreind: Button Image
  ButtonLike: Button
  ButtonUnLike: Button
  ButtonUnLike2: Button
  ButtonChat: Button
  NB: Text",
        ["ChatRow"] = @"
ChatRow: Button
  Button: Button
  PlayerTag
    Image: RawImage PictureManager
  MsgPanel
    Nickname: TextMeshProUGUI
    Text: Text
    Time: TextMeshProUGUI
  NB
    TXT: Text
  NB_NEW
    TXT: Text",
        ["ChatMsg"] = @"
ChatMsg
  MsgPanel
    Nickname: TextMeshProUGUI
    Text: Text
    Time: TextMeshProUGUI",
        ["RegisterSignUp"] = @"
RegisterSignUp
  SaveButton: Button
  ButtonSuggest: Button
  WaitSpin
  ErrorMsg: Text
  Women: Toggle
  Man: Toggle
  Nickname: TMP_InputField
  Password: TMP_InputField
  Mail: TMP_InputField
  FirstName: TMP_InputField
  LastName: TMP_InputField",
        ["RegisterLogIn"] = @"
RegisterLogIn
  Nickname: TMP_InputField
  Password: TMP_InputField
  ErrorMsg: Text
  ButtonLogIn: Button",
        ["ModalMessage"] = @"
ModalMessage
  Text1: Text
  Text2: Text",
        ["AvatarPopup"] = @"
AvatarPopup: CanvasGroup
  CloseButton: Button
  AvatarsGroup
    Avatar1: Toggle +AvatarPick
    Avatar2: Toggle +AvatarPick
    Avatar3: Toggle +AvatarPick
    Avatar4: Toggle +AvatarPick
    Avatar5: Toggle +AvatarPick
    Avatar6: Toggle +AvatarPick
    Avatar7: Toggle +AvatarPick
    Avatar8: Toggle +AvatarPick",
        ["AvatarPick"] = @"
Avatar
  Image: RawImage PictureManager",
        ["OverlayText1"] = @"
OverlayText1
  Text: Text",
        ["OverlayCircle"] = @"
OverlayCircle
  Text: Text",
        ["OverlayImage1"] = @"
OverlayImage1: Image",
        // Game scene
        ["Tag"] = @"
Avatar: Image
  Image: RawImage PictureManager
NickName: Text
Timer: Timer
  TimerLevel: Image",
        ["Check"] = @"
-Checked",
        ["Label"] = @"
Text: Text",
        ["Card"] = @"
Card: CardManager
  Image: Image CardSelect
    Debug
    Button: Button
    Dark
    PlayOrder
    DebugButton
  Hidden: Image
  Glow: Image",
        ["Emoji"] = @"
Emoji: Image",
        ["Particles"] = @"
Particles",
    };

    public static readonly Dictionary<string, string> Tables = new Dictionary<string, string>
    {
        ["Loading"] = @"
Canvas
  Text: Text | text=Loading...
Loading: Loading",

        ["Menu"] = @"
Canvas
  Background: Image Backgrounds | BackGroundSprites=Sprite*3
  +Net
  -InfoPanel
    IPTxt: Text
    ConfigTxt: Text
  -NbMessages
    TXT: Text
  Title: Text I18nTextTranslator | text=Touslesjeux
  Subtitle: TextMeshProUGUI I18nTextTranslatorTMP | text=SHARE1
  ArabicTitle: Text FixArabicText | FixArabicText.text=""ألعاب الورق""
  ArabicSign: TextMeshProUGUI FixArabicTMP | FixArabicTMP.text=""العب معنا 400""
  ProfilePanel +Profile
  ChangePictureButton: Button
  ChangePicturePopup
    Icon Button Cam: Button
    Icon Button Gallery: Button
    Icon Button Modern: Button
    Icon Button BD: Button
  ShareButton: Button Share
  SoundButton: Button Image
    Text: Text
  BtnLanguage +Langs
  Panel0
  Panel1
  Panel2
  Panel3
  -Load: Animator
  -Options +Langs
    LevelSlider: Slider | minValue=1 maxValue=3 wholeNumbers=true
    LevelSliderText: Text
    LevelDifficultyText: Text
    MusicSlider: Slider
    SoundsSlider: Slider
  -Languages +Langs
  -Conditions
    FR
    EN
SoundManager: AudioSource SoundManager +FSX | clip=AudioClip*50 BidClipEn=AudioClip*30 BidClipFr=AudioClip*30 BidClipAr=AudioClip*30 SoundButton=SoundButton FSXSource=FSX1 FSXSource2=FSX2 FSXSource3=FSX3
MenuManager: MenuManager | MenuPanels=Panel0,Panel1,Panel2,Panel3 LoadAnimator=Load RefreshScreenObjects= GO_NetworkStatus=NetworkStatus GO_NbMessages=NbMessages GO_InfoPanel=InfoPanel GO_Languages=Languages GO_Conditions=Conditions GO_BtnLanguage=BtnLanguage GO_Options=Options LevelSlider=LevelSlider LevelSliderText=LevelSliderText LevelDifficultyText=LevelDifficultyText MusicSlider=MusicSlider SoundsSlider=SoundsSlider GO_IPTxt=IPTxt GO_ConfigTxt=ConfigTxt",

        ["Help"] = @"
Canvas
  +Net
  FiltrePanel
    400: Image
    Tarneeb: Image
    Leekha: Image
  HomeButton: Button
  MenuContainer
    400_en
    Tarneeb_en
    Leekha_en
Help: Help | prefab_parent=MenuContainer",

        ["Lobby"] = @"
Canvas
  +Net
  ChangeProfileButton: Button
  ChangePictureButton: Button
  Title: Text
  ProfilePanel +Profile
  SinglePanel
    SinglePlayButton: Button
  CreateRoomPanel
  WaitingPanel
  Rooms
    Room1 +Room
    Room2 +Room
    Room3 +Room
    Room4 +Room
  LogText: Text
SoundManager: AudioSource SoundManager +FSX | clip=AudioClip*50 BidClipEn=AudioClip*30 BidClipFr=AudioClip*30 BidClipAr=AudioClip*30 FSXSource=FSX1 FSXSource2=FSX2 FSXSource3=FSX3
Lobby: Lobby | GO_NetworkStatus=NetworkStatus TitleText=Title ProfilePanel=ProfilePanel SinglePanel=SinglePanel SinglePlayButton=SinglePlayButton CreateRoomPanel=CreateRoomPanel WaitingPanelObject=WaitingPanel GO_RoomList=Room1,Room2,Room3,Room4 GO_LogText=LogText",

        ["Leaderboard"] = @"
Canvas
  +Net
  ClassementPar
    Title: Text
    Global: Image
    Freinds: Image
    ParPays: Image
      ParPaysText: Text
    ParVille: Image
      ParVilleText: Text
    ParSexe: Image
      ParSexeText: Text
  Wait
  MenuContainer
  HomeButton: Button
Leaderboard: Leaderboard | prefab=@LeaderRow prefab_parent=MenuContainer",

        ["Freinds"] = @"
Canvas
  +Net
  FreindsPar
    MyFreinds: Image
    Unlike: Image
    Search: Image
    PlayedWith: Image
    PanelSearch
      SearchText: TMP_InputField
  Wait
  SaveButton: Button
  CancelButton: Button
  HomeButton: Button
  MenuContainer
Freinds: Freinds | prefab=@FreindRow prefab_parent=MenuContainer",

        ["Chat"] = @"
Canvas
  +Net
  Wait
  ChatList
    ChatListContainer
  ChatPlayerPanel
    SenderPlayer
      PlayerImage
        Image: RawImage PictureManager
      Nickname: TextMeshProUGUI
    ChatPlayerContainer
  ButtonFreinds: Button
  ButtonSmiley: Button
  ButtonAttachment: Button
  ButtonDelete: Button
  SendInput: TMP_InputField
ChatManager: ChatManager | ChatList=ChatList ChatPlayerPanel=ChatPlayerPanel prefab_receive=@ChatMsg prefab_send=@ChatMsg prefab_list=@ChatRow SendInputText=SendInput",

        ["Game"] = @"
Canvas
  +Net
  Table
  TablePlayer1
  TablePlayer2
  TablePlayer3
  TablePlayer4
  WinnedCards1
  WinnedCards2
  WinnedCards3
  WinnedCards4
  Score1: Text
  Score2: Text
  Score3: Text
  Score4: Text
  GameInfo: Text
  TarneebImage: Image
  -GameOverPanel
    Text: Text
  DeckButton: Button
  Deck: Deck | GO_CardPrefab=@Card
  PlayerHand1: PlayerHand Image | PlayerHandImage=PlayerHand1 PlayerTag=AvatarCircle1 PlayerTagName=AvatarCircle1/NickName PlayerTagImage=AvatarCircle1/Avatar PlayerTagAvatar=AvatarCircle1/Avatar/Image
    NbCard: Text
    AvatarCircle1 +Tag
  PlayerHand2: PlayerHand Image | PlayerHandImage=PlayerHand2 PlayerTag=AvatarCircle2 PlayerTagName=AvatarCircle2/NickName PlayerTagImage=AvatarCircle2/Avatar PlayerTagAvatar=AvatarCircle2/Avatar/Image
    NbCard: Text
    AvatarCircle2 +Tag
  PlayerHand3: PlayerHand Image | PlayerHandImage=PlayerHand3 PlayerTag=AvatarCircle3 PlayerTagName=AvatarCircle3/NickName PlayerTagImage=AvatarCircle3/Avatar PlayerTagAvatar=AvatarCircle3/Avatar/Image
    NbCard: Text
    AvatarCircle3 +Tag
  PlayerHand4: PlayerHand Image | PlayerHandImage=PlayerHand4 PlayerTag=AvatarCircle4 PlayerTagName=AvatarCircle4/NickName PlayerTagImage=AvatarCircle4/Avatar PlayerTagAvatar=AvatarCircle4/Avatar/Image
    NbCard: Text
    AvatarCircle4 +Tag
  LeekhaGift: LeekhaGift
    -GiftPanel: CanvasGroup
      Text: Text
      OKButton: Button
  Bid: Bid | GO_BidPanel=BidPanel GO_TarneebPanel=TarneebPanel GO_PassButton=PassButton GO_OKButton=BidPanel/OKButton GO_BidText=BidText
    BidPanel: CanvasGroup
      TarneebPanel
        C: Button +Check
        P: Button +Check
        K: Button +Check
        T: Button +Check
      PassButton: Button
      OKButton: Button
      BidText: Text
  MenuBar: MenuBar | GO_PlayersTag=AvatarCircle1,AvatarCircle2,AvatarCircle3,AvatarCircle4 GO_PlayersDirectionButton=Dir1,Dir2,Dir3 GO_PlayersDirectionEmoj=Emoj1,Emoj2,Emoj3 GO_PlayersDirectionChat=Chat1,Chat2,Chat3 GO_AnimatedPrefab=@Emoji*9 GO_EmojParticlesPrefab=@Particles*9 GO_InputChat=InputChat
    TextMessagesBar
      Dir1: Button Image +Label
      Dir2: Button Image +Label
      Dir3: Button Image +Label
    ChatPanel
      Chat1: Button Image +Label
      Chat2: Button Image +Label
      Chat3: Button Image +Label
      InputChat: InputField
    EmojMessagesBar
      Emoj1: Button Image +Label
      Emoj2: Button Image +Label
      Emoj3: Button Image +Label
GameManager: GameManager | GO_TablePlayers=TablePlayer1,TablePlayer2,TablePlayer3,TablePlayer4 GO_Table=Table GO_WinnedCards=WinnedCards1,WinnedCards2,WinnedCards3,WinnedCards4 GO_ScoreText=Score1,Score2,Score3,Score4 GO_GameInfoText=GameInfo GO_TarneebImage=TarneebImage GO_GameOverPanel=GameOverPanel
Ref: Ref | ListCardImage=Sprite*52 ListCardUno=Sprite*108 ListCardGlow=Sprite*5 ListCardVide=Sprite*1 ListCardVideUno=Sprite*1 TarneebG=Sprite*4 GO_PrefabPatriclesExplosionBad=@Particles*2 GO_PrefabPatriclesExplosionGood=@Particles*2
SoundManager: AudioSource SoundManager +FSX | clip=AudioClip*50 BidClipEn=AudioClip*30 BidClipFr=AudioClip*30 BidClipAr=AudioClip*30 FSXSource=FSX1 FSXSource2=FSX2 FSXSource3=FSX3
Overlay: Overlay | GO_OverlayFrom=Canvas GO_OverlayTo=Canvas
FloatingText: FloatingText | GO_OverlayFrom=Canvas",
    };
}

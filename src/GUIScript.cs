/*
 * Draws every menu screen of a pen-fighting game with Unity's immediate-mode GUI and reacts to
 * clicks on them. Each OnGUI call scales to a fixed 1024x768 layout space, then switches on
 * CurrentScreen; buttons move the player between screens only by reassigning that field. Pen and
 * level choices are not stored here but as a "Selected" Token on the shared LevelManager lists.
 * Every match start in this class goes through ShowProgressBarAndInitGame, which shows the
 * progress screen and then lets InitGame spawn the pens and hand the players to GameModel. Online
 * play sends SmartFox private-message strings through the ConnectionManager singleton, and
 * IsMatchLimitExceed gates each new match against a per-day counter in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Sfs2X.Entities;
using System.Linq;
using Sfs2X.Requests;
using com.soomla.unity.example;
using com.soomla.unity;
using Sfs2X.Core;

/// <summary>
/// OnGUI and PlayButtonSound fetch SwipeOverPen and SoundEffect with GetComponent on this same
/// GameObject, so both components must sit beside this script.
/// </summary>
public class GUIScript : MonoBehaviour {

	/// <summary>
	/// Pen picks on the human-vs-human screen, with at most one entry per slot Id 0 to 3, because
	/// choosing a pen first removes that slot's entry. The Play button needs at least two entries.
	/// </summary>
	public List<Player> HumanVsHumanPlayers = new List<Player> ();
	public GUISkin HomeSkin, NavigationSkin, MessageBoard, HomeSkin_Retina;
	/// <summary>
	/// The single value the OnGUI switch reads; setting it is how buttons and coroutines change
	/// screen.
	/// </summary>
	public ScreenList CurrentScreen;
	public ScreenList previousGUI;
	/// <summary>
	/// Pen shown on PEN_PURCHASE. It is set by clicking a locked pen box and cycled by the arrow
	/// buttons, so it must be set before that screen draws.
	/// </summary>
	public Pen PenInCart;
	/// <summary>
	/// Looked up by name in Awake. The settings screen reads and writes its audio volume, toggling
	/// between 0 and 0.5.
	/// </summary>
	public GameObject BackgroundMusic;

	/// <summary>
	/// Shown under the purchase buttons. It is set when the balance is too low and cleared only by
	/// the Back button, so it stays visible after leaving through Menu.
	/// </summary>
	private string notEnoughCoinMsg = string.Empty;
	/// <summary>
	/// Set whenever a CPU match, round or level is started and cleared after the win payout.
	/// Because ShowMessageBoard runs on every GUI event, this flag is what keeps the coins from
	/// being added again on each call.
	/// </summary>
	private bool  isCoinWin = false;
	/// <summary>
	/// Direction of the purchase-screen preview slide: the left arrow sets true (slides in from the
	/// left), the right arrow sets false (slides in from the right).
	/// </summary>
	private bool IsLoadingFromLeft = true;

	/// <summary>
	/// Percent from 0 to 100. The coroutines reset it, and the PROGRESSBAR case adds 0.3 on each
	/// OnGUI call.
	/// </summary>
	private float ProgressBarProgress=0;
	/// <summary>
	/// Set by IsMatchLimitExceed. While true, an overlay is drawn over the current screen whose
	/// only button clears it and opens the coin store.
	/// </summary>
	public bool MatchLimitExceed;
	/// <summary>
	/// Set after a purchase attempt with enough coins. It keeps the share overlay on top of every
	/// screen until its share or cancel button is pressed.
	/// </summary>
	public bool fbDialogForPenUnlock;

	/// <summary>
	/// Only the Key is used: PurchaseCoin passes it to the store as the product id string.
	/// </summary>
	public KeyValuePair<int,float> BundleInCart = new KeyValuePair<int, float> ();
	/// <summary>
	/// Shared by the level grid scroll view and the lobby user list, and also moved by touch drags
	/// in Update, so an offset left by one list carries over to the other.
	/// </summary>
	private Vector2 LevelScrollPosition =  Vector2.zero;
	public Vector2 LobbyscrollPosition = Vector2.zero;
	private string EnteredUserName = string.Empty;

	/// <summary>
	/// Off-screen x where a pen preview starts sliding in. Resetting PenPreviewPosX to this value
	/// restarts the animation.
	/// </summary>
	private float PenPreviewInitPos = -500;
	/// <summary>
	/// Advanced each OnGUI call. On the selection screen it moves +20 while under 375: from -500 it
	/// reaches 360 after 43 steps, then 380, where it stops.
	/// </summary>
	private float PenPreviewPosX;

	/// <summary>
	/// Layout design size. Start overwrites both with 1024x768, so all rectangles below are in that
	/// space.
	/// </summary>
	static public float originalWidth = 1280.0f;
	static public float originalHeight = 800.0f;


	/// <summary>
	/// GameObject.Find returns null if no object has that name, and the settings screen
	/// dereferences BackgroundMusic without a check.
	/// </summary>
	void Awake () {
		BackgroundMusic = GameObject.Find ("GameBackgroundMusic");
		MatchLimitExceed = false;
	}

	void Start () {
		// The online pen defaults to index 1 of the default pen list. The name-entry screen lets
		// the player change it.
		ConnectionManager.getInstance ().LocalPen = LevelManager.getInstance ().GetDefaultPenList () [1];
		originalWidth = 1024;
		originalHeight = 768;
		// Sets up a banner ad anchored top-left with slide-in and fade-out animations, then
		// enables and shows it at once.
		AdvertisementHandler.Instantiate (
			"YOUR_AD_PUBLISHER_ID",
			AdvertisementHandler.AdvSize.BANNER,
			AdvertisementHandler.AdvOrientation.HORIZONTAL,
			AdvertisementHandler.Position.TOP,
			AdvertisementHandler.Position.LEFT,
			false, //Test device
			AdvertisementHandler.AnimationInType.SLIDE_IN_LEFT,
			AdvertisementHandler.AnimationOutType.FADE_OUT,
			AdvertisementHandler.LevelOfDebug.LOW);
		AdvertisementHandler.EnableAds ();
		AdvertisementHandler.ShowAds ();
	}

	/// <summary>
	/// Maps the 1024x768 layout onto the real screen through GUI.matrix. For example, on a
	/// 2048x1536 screen the scale is 2 on both axes, so a button at (293.75, 250) lands at (587.5,
	/// 500). Aspect ratio is not kept; each axis stretches on its own.
	/// </summary>
	public static void ScaleScreen()
	{
		// z stays 1 so the matrix does not flatten GUI depth.
		Vector3 scale;
		scale.x = Screen.width/originalWidth;
		scale.y = Screen.height/originalHeight;
		scale.z = 1.0f;
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, scale);
	}

	//Setting pen selection after quit match
	private string SetSelectedPen(){
		// Clears only tokens spelled exactly "selected" and returns that string. The selection
		// screens mark choices with "Selected", which == treats as a different string, so those
		// marks are untouched.
		foreach (Pen p in LevelManager.getInstance().PenList) {
			if (p.Token == "selected") {
				p.Token = string.Empty;		
			}	
		}
		return "selected";
	}

	//Setting level selection after quit match
	private string SetSelectedLevel(){
		// Same as SetSelectedPen but over the level list; capitalised "Selected" tokens are
		// untouched for the same reason.
		foreach (Level p in LevelManager.getInstance().LevelList) {
			if (p.Token == "selected") {
				p.Token = string.Empty;		
			}	
		}
		return "selected";
	}

	/// <summary>
	/// Works in two passes: it clears every token, then marks the pen with the matching Id, so
	/// exactly one pen is selected if the Id exists and none if it does not. It also resets the
	/// preview so the newly chosen pen slides in.
	/// </summary>
	private void HighlightThePen(int i){
		foreach (Pen p in LevelManager.getInstance().PenList) {
			p.Token = string.Empty;
		}
		foreach (Pen p in LevelManager.getInstance().PenList) {
			if (p.Id == i) {		
				p.Token = "Selected";
				PenPreviewPosX = PenPreviewInitPos;
			}
		}
	}

	/// <summary>
	/// Two-pass select as for pens. An unknown Id leaves no level selected, and the HC screen then
	/// falls back to a default.
	/// </summary>
	private void HighlightTheLevel(int i){
		foreach (Level p in LevelManager.getInstance().LevelList) {
			p.Token = string.Empty;
		}
		foreach (Level p in LevelManager.getInstance().LevelList) {
			if (p.Id == i) {		
				p.Token = "Selected";
			}
		}
	}

	/// <summary>
	/// Throws if SoundEffect or its ButtonSound is missing, because neither lookup is checked.
	/// </summary>
	private void PlayButtonSound(){
		SoundEffect SoundInvoker = transform.GetComponent<SoundEffect>();
		SoundInvoker.ButtonSound.audio.Play();
	}

	/// <summary>
	/// Unity calls OnGUI several times per frame (layout and repaint events), so the per-call
	/// increments below, such as preview slides and progress, advance per event rather than per
	/// frame.
	/// </summary>
	private void OnGUI () {
		// Must run before any drawing so every rectangle below is in the 1024x768 space.
		ScaleScreen ();
		GUI.skin = HomeSkin_Retina;
		// Swiping is enabled only on GAME_SCREEN; every other screen turns it off here before
		// drawing.
		if (CurrentScreen == ScreenList.HOME || CurrentScreen == ScreenList.HELP || CurrentScreen == ScreenList.SETTING) {
			SwipeOverPen SwipeScript = gameObject.GetComponent<SwipeOverPen> ();
			SwipeScript.EnableSwipeFunctionality = false;
			GUI.Box (new Rect (0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
		} else{
			if(CurrentScreen == ScreenList.GAME_SCREEN){
				SwipeOverPen SwipeScript = gameObject.GetComponent<SwipeOverPen> ();
				SwipeScript.EnableSwipeFunctionality = true;
				// Offline, the stop button only returns HOME. When connected, it tells the
				// opponent with QUIT_GAME, rejoins the lobby and overrides the screen to
				// MAIN_LOBBY.
				if (GUI.Button (new Rect(originalWidth - 70, 20, 51, 51), string.Empty, "GameStop") == true) {
					PlayButtonSound();
					CurrentScreen = ScreenList.HOME;
					if(ConnectionManager.getInstance().smartFox.IsConnected){
						ConnectionManager.getInstance ().smartFox.Send (new PrivateMessageRequest ("QUIT_GAME", ConnectionManager.getInstance ().RemoteUser.Id));
						ConnectionManager.getInstance ().JoinLobbyRoom ();
						CurrentScreen = ScreenList.MAIN_LOBBY;
					}
				}
				// GAME_SCREEN draws nothing but the stop button, and this return also skips the
				// share and match-limit overlays during play.
				return;
			}
			else if(CurrentScreen == ScreenList.MESSAGE_BOARD){
				SwipeOverPen SwipeScript = gameObject.GetComponent<SwipeOverPen> ();
				SwipeScript.EnableSwipeFunctionality = false;
			}else{
				SwipeOverPen SwipeScript = gameObject.GetComponent<SwipeOverPen> ();
				SwipeScript.EnableSwipeFunctionality = false;
			}
		}
		switch (CurrentScreen) {
		case ScreenList.HOME:
			// Runs on every HOME draw, so innings, failed players and network buffers are reset
			// before any mode is entered.
			ResetStaticValues();
			if (GUI.Button (new Rect(293.75f, 250.0f, 436.5f, 106f), string.Empty, "HumanVsCpuButton_Retina") == true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HC_PENSELECTION;
			}		
			if (GUI.Button (new Rect(293.75f, 350.0f, 436.5f, 106f), string.Empty, "HumanVsHumanButton_Retina") == true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HH_PENSELECTION;
			}			
			if (GUI.Button (new Rect(293.75f, 452.0f, 436.5f, 106f), string.Empty, "StoreButton_Retina") == true) {
				PlayButtonSound();
				// The store is opened here and closed only by the Menu button on COIN_PURCHASE.
				StoreController.StoreOpening();
				CurrentScreen = ScreenList.COIN_PURCHASE;
			}		
			if (GUI.Button (new Rect(293.75f, 556.0f, 436.5f, 106f), string.Empty, "PlayOnlineButton_Retina") == true) {
				PlayButtonSound();
				ConnectionManager.getInstance().ConnectToServer();
				// CONNECTING_TO_SERVER has no button, so leaving it depends on CurrentScreen being
				// set outside OnGUI once the connection attempt resolves.
				CurrentScreen = ScreenList.CONNECTING_TO_SERVER;
			}
			if(GUI.Button(new Rect(0,originalHeight-68.5f,140,68.5f), string.Empty, "SettingButton_Retina")==true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.SETTING;
			}	
			if(GUI.Button(new Rect(originalWidth - 122,originalHeight-65.5f,122,65.5f), string.Empty, "HelpButton_Retina")==true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HELP;
			}	
			// Escape quits the application only from HOME; other screens ignore it.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Application.Quit ();	
			}
			break;
		case ScreenList.HC_PENSELECTION:
				GUI.Box (new Rect (0, 0, originalWidth, originalHeight), string.Empty, "NavSkinBackgroundHC_Retina");
				GUI.Label (new Rect (120,180,200,50), "HUMAN");
				GUI.Label (new Rect (800,180,200,50), "COMPUTER");
			// The preview and mass bar appear only once a pen carries the "Selected" token; the
			// fallbacks further down set one on the same call.
			if(LevelManager.getInstance().PenList.Find(x => x.Token == "Selected")!=null){
				float PenMass = LevelManager.getInstance().GetPenById(LevelManager.getInstance().PenList.Find(x => x.Token == "Selected").Id).Mass;
				GUI.Box(new Rect(107.0f, 690.0f, 50, 10), "MASS", "SpeedLabel_Retina");
				// Bar width is 162.5 * mass / 2.5. For example, mass 2.5 fills 162.5 units and
				// mass 1 gives 65.
				GUI.Box (new Rect (170.0f, 700.0f, (162.5f) * (PenMass / 2.5f), 19), string.Empty, "MassBarBright_Retina");
				if(PenPreviewPosX<375){
					PenPreviewPosX = PenPreviewPosX + 20;
				}
				GUI.Box(new Rect(PenPreviewPosX, 370, 305, 116), string.Empty, "Pen_" + LevelManager.getInstance().PenList.Find(x => x.Token == "Selected").Id + "Preview"); 
			}
			// NavButtonHeight is used as the group width and NavButtonWidth as its height. The
			// grid has two columns 129.5 apart and rows 85 apart.
			float LeftOffSetForPenList = 30;
			float NavButtonHeight = 129.5f; 
			float NavButtonWidth = 99f;
		
			//Showing the pen list that can be purchased
			int count = 0;
			 	foreach (Pen eachPen in LevelManager.getInstance().PenList) {
					
					// Cells are placed by the count before increment: count 0 goes at (30, 240),
					// count 1 at (159.5, 240) and count 2 back at (30, 325).
					GUI.BeginGroup (new Rect (LeftOffSetForPenList, 240 + ((count / 2) * 85), NavButtonHeight, NavButtonWidth));
					count++;
				// Re-parsed for every pen on every call. Entry 0 is skipped and each later id is
				// unlocked; for example "0,3,5" unlocks pens 3 and 5. int.Parse throws on a
				// non-numeric entry.
				string[] purchasedPenIds = LevelManager.getInstance().PurchagedPens.Split(',');
				for(int k=1;k<purchasedPenIds.Length;k++){
					LevelManager.getInstance().GetPenById (int.Parse(purchasedPenIds[k])).IsLocked = false;
				}
					//Pen button
					if (eachPen.IsLocked) {
						// If no pen is selected when a locked one is reached, the pen whose Id is
						// one lower becomes the selection.
						int penStatus = LevelManager.getInstance().PenList.FindIndex(x => x.Token == "Selected");
					if(penStatus<0)
					{
						LevelManager.getInstance().GetPenById(eachPen.Id-1).Token="Selected";
						PenPreviewPosX = PenPreviewInitPos;
					}
						//Pen is verifyed locked
						if (GUI.Button (new Rect(0,0,136.5f, 89), string.Empty, "PenBox_Retina") == true) {
							PlayButtonSound();
							PenInCart = eachPen;
							CurrentScreen = ScreenList.PEN_PURCHASE;
						}
					GUI.Box (new Rect (20,20,64,53), string.Empty, "Pen_" + eachPen.Id.ToString ());
					GUI.Box(new Rect(12.25f,51,112,30), string.Empty, "PenBoxLocked_Retina");

					} else if (eachPen.Token == "Selected") {
						GUI.Box (new Rect (20,20,64,53), string.Empty, "Pen_" + eachPen.Id.ToString ());
						GUI.Box(new Rect(0,0,136.5f,89), string.Empty, "PenBoxSelected_Retina");
					} else {
						if (GUI.Button (new Rect(0,0,136.5f,89), string.Empty, "PenBox_Retina") == true) {
						PlayButtonSound();
						HighlightThePen (eachPen.Id);
						}
					GUI.Box (new Rect (20,20,64,53), string.Empty, "Pen_" + eachPen.Id.ToString ());
					}	

					GUI.EndGroup();
					if (count % 2 == 0) {
						LeftOffSetForPenList = 30;
					} else {
						LeftOffSetForPenList = LeftOffSetForPenList + NavButtonHeight;
					}
				}
				// A final fallback selects pen Id 1 when the loop left no selection.
				int penIndex = LevelManager.getInstance().PenList.FindIndex(x => x.Token == "Selected");
						
			if(penIndex<0){
				LevelManager.getInstance().GetPenById(1).Token="Selected";	
				PenPreviewPosX = PenPreviewInitPos;
			}
		
			//Showing All Level starts here
			LeftOffSetForPenList = 0f;
			count = 0;
			// Level cells sit in two columns 85 apart inside a 2150-unit-tall content area,
			// scrolled by mouse or by the touch drag in Update.
			LevelScrollPosition = GUI.BeginScrollView(new Rect(730,240,280,410),LevelScrollPosition,new Rect(0,0,250,2150),false,false);
		foreach (Level eachLevel in LevelManager.getInstance().LevelList) {
			GUI.BeginGroup (new Rect (LeftOffSetForPenList, 0+ ((count / 2) * 85), NavButtonHeight, NavButtonWidth));
				count++;
				// Levels above HighestLevel are drawn locked with no button, so they cannot be
				// chosen.
				if (eachLevel.Id > LevelManager.getInstance().HighestLevel) {
					GUI.Box (new Rect(0, 0,136.5f, 89), string.Empty, "PenBox_Retina");
					GUI.Box (new Rect(9.5f, 9.75f,117,69.5f), string.Empty, "LevelUnlocked");
					GUI.Box (new Rect(9.5f, 9.75f,117,69.5f), eachLevel.Id.ToString(), "LockedLevel_Retina");
				} else {
					// With no level selected yet, the highest unlocked level becomes the
					// selection.
					int indextVal = LevelManager.getInstance().LevelList.FindIndex(x => x.Token == "Selected");

					if(indextVal<0){
					HighlightTheLevel(LevelManager.getInstance().HighestLevel);
					}

					if (eachLevel.Token == "Selected") {
						GUI.Box (new Rect (9.5f, 9.75f,117,69.5f), eachLevel.Id.ToString(), "LevelUnlocked");
						GUI.Box(new Rect(0, 0,136.5f,89), eachLevel.Id.ToString(), "PenBoxSelected_Retina");
					} else {
						if (GUI.Button (new Rect(0, 0,136.5f,89), string.Empty, "PenBox_Retina") == true) {
							PlayButtonSound();
							HighlightTheLevel (eachLevel.Id);
						}
						GUI.Box(new Rect(9.5f, 9.75f,117,69.5f), eachLevel.Id.ToString(), "LevelUnlocked");
					}
				}
				GUI.EndGroup();
				if (count % 2 == 0) {
					LeftOffSetForPenList = 0f;
				} else {
					LeftOffSetForPenList = LeftOffSetForPenList + NavButtonHeight;
				}
		}
		GUI.EndScrollView();
		// count is reused here to hold the index of the selected level; if there is still none,
		// level 1 is selected.
		count = LevelManager.getInstance().LevelList.FindIndex (x => x.Token == "Selected");
		if (count < 0) {
			HighlightTheLevel(1);
		}
				
			if (GUI.Button (new Rect(845, 680, 141f, 51.5f), string.Empty, "MenuButton_Retina") == true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
			}
			// Both Find calls below depend on a selected pen and level, which the fallbacks above
			// guarantee on the same OnGUI call.
			if (GUI.Button (new Rect(690, 680, 141f, 51.5f), string.Empty, "PlayButton_Retina") == true) {
				// IsMatchLimitExceed also counts the match: each call that returns false adds one
				// to today's tally.
				if (!IsMatchLimitExceed()) {
					{
						PlayButtonSound();
						List<Player> PlayerList = new List<Player> ();	
						Player NewPlayer, NewCpu;
						// The human always takes Id 0, and InitGame uses list order for spawn
						// points, so the human gets InitPosPen0 and the CPU InitPosPen1.
						NewPlayer = new Player (0, "Your", PlayerTypes.LOCALPLAYER, 0);
						NewPlayer.PlayerPen = LevelManager.getInstance ().GetPenById (LevelManager.getInstance ().PenList.Find (x => x.Token == "Selected").Id);				
						NewCpu = new Player (1, "Computer", PlayerTypes.CPU, 1);
						// The CPU pen is built from the selected level's Id rather than picked
						// from PenList.
						NewCpu.PlayerPen = LevelManager.getInstance ().GetCustomizedPenByLevel (LevelManager.getInstance ().LevelList.Find (x => x.Token == "Selected").Id);
						PlayerList.Add (NewPlayer);
						PlayerList.Add (NewCpu);					
						StartCoroutine (ShowProgressBarAndInitGame (PlayerList));
						// Arms the coin payout for this match.
						isCoinWin = true;
				}
			}
			}
			break;
		case ScreenList.HH_PENSELECTION:
			GUI.Box(new Rect(0, 0, originalWidth, originalHeight), string.Empty, "NavigationBackHH");
			// Each of the four player columns is 230 wide, starting at x = 22 + 250 * slot.
			float redundentWidth = 93;
			float redundentheight = 55.5f;
			float redundentWidthActive = 93;
			float redundentheightActive = 55.5f;
			for (int player = 0; player < 4; player++) {
				// Each slot draws its own group; pen cells inside it are relative to the column.
				GUI.BeginGroup (new Rect (22+ (player * 250), 250, 230, 340));
				GUI.Box (new Rect (0, 0, 230, 340), string.Empty, "PlayerBorder");
					GUI.Label (new Rect (60, 10, 230, 50), "Player " + (player + 1).ToString ());
				LeftOffSetForPenList = 15;
				int count1 = 0;
				// A slot that already has a pick shows its preview and a mass bar scaled at 70 per
				// 5 mass units; for example, mass 2.5 gives 35.
				if(HumanVsHumanPlayers.FindIndex(s=>s.Id == player) > -1)
				{
					Player currPlayer = HumanVsHumanPlayers.Find (s => s.Id == player);
					float PenMass = LevelManager.getInstance().GetPenById(currPlayer.PenId).Mass;
					GUI.Box(new Rect(10, 155, 60, 10), "MASS", "SpeedLabel_HH");
					// Drawn at 80 from the column's left edge, right of the MASS label.
					GUI.Box (new Rect (80.0f, 160.0f, (70f) * (PenMass / 5f), 18.5f), string.Empty, "MassBarBright_Retina");

					GUI.Box(new Rect(75, 70, 80, 60), string.Empty, "Pen_" + LevelManager.getInstance().GetPenById(currPlayer.PenId).Id +  "Preview");
					}
				// FindAll runs before the loop, so pens unlocked by the parsing inside it only
				// appear from the next OnGUI call.
				foreach (Pen eachPen in LevelManager.getInstance().PenList.FindAll(s=>!s.IsLocked)) {
					// count1 is an int, so count1/2 already floors. Rows are 55.5 + 15 apart:
					// count1 = 3 gives row 1 at y 270.5, and x = 15 + 15 + 93 = 123 in the second
					// column.
					GUI.BeginGroup (new Rect (LeftOffSetForPenList, 200 + (Mathf.Floor(count1/2)*redundentheight)+(Mathf.Floor(count1/2)*15), redundentWidth, redundentheight));
					string[] purchasedPenIds = LevelManager.getInstance().PurchagedPens.Split(',');
					for(int k=1;k<purchasedPenIds.Length;k++){
					LevelManager.getInstance().GetPenById (int.Parse(purchasedPenIds[k])).IsLocked = false;
						}
						
						// Matches on both slot and pen, so the index points to this slot's pick
						// only when it is this pen.
						int isPlayerPenSelected = HumanVsHumanPlayers.FindIndex(s=>s.Id == player && s.PenId == eachPen.Id);
					if(isPlayerPenSelected>=0)
					{
					
						GUI.Box (new Rect(0, 0, redundentWidth, redundentheight), string.Empty, "PenBoxHHActive");
					if (GUI.Button (new Rect(15, 0, 64,53), string.Empty, "Pen_" + eachPen.Id.ToString() ) == true) {
						PlayButtonSound();
						HumanVsHumanPlayers.RemoveAt(isPlayerPenSelected);
					}
				}
				else
				{					
					// The box button replaces the slot's previous pick with this pen; the icon
					// button drawn over it only plays a sound.
					if (GUI.Button (new Rect(0, 0, redundentWidthActive, redundentheightActive), string.Empty, "PenBoxHH") == true) {
						PlayButtonSound();
						HumanVsHumanPlayers.RemoveAll(s=>s.Id == player);
						HumanVsHumanPlayers.Add (new Player(player,"Player "+(player+1).ToString(),PlayerTypes.LOCALPLAYER,eachPen.Id));
						
						}
					// Pressing the icon on an active pen removes the pick (line above); here the
					// icon button only gives audio feedback.
					if (GUI.Button (new Rect(15, 0, 64,53), string.Empty, "Pen_" + eachPen.Id.ToString() ) == true) {
						PlayButtonSound();
					}
						}
										
					GUI.EndGroup();
					count1++;
					if (count1 % 2 == 0) {
						LeftOffSetForPenList = 15;
					} else {
						LeftOffSetForPenList = 15 + LeftOffSetForPenList + redundentWidthActive;
					}
				}
				GUI.EndGroup ();
			}
			if (GUI.Button (new Rect(690, 680, 141f, 51.5f), string.Empty, "PlayButton_Retina") == true) {
				if (!IsMatchLimitExceed()) {
					List<Player> PlayerList = new List<Player> ();	
					Player NewPlayer;
					// Ids are renumbered 0..n-1 in the order picks were added, not by slot. For
					// example, picks made in slot 3 and then slot 1 become Ids 0 and 1 in that
					// order.
					if (HumanVsHumanPlayers.Count > 1) {						
						for(int player=0;player<HumanVsHumanPlayers.Count;player++){							
							// The Player's fourth argument is 0 for every human here, unlike the
							// slot-based pen id stored in HumanVsHumanPlayers.
							NewPlayer = new Player(player, HumanVsHumanPlayers[player].Name, PlayerTypes.LOCALPLAYER,0);
							NewPlayer.PlayerPen = LevelManager.getInstance ().GetPenById (HumanVsHumanPlayers[player].PenId);
							PlayerList.Add(NewPlayer);
						}					
						StartCoroutine (ShowProgressBarAndInitGame (PlayerList));
					}
				}
			}
			
			if (GUI.Button (new Rect(845, 680, 141f, 51.5f), string.Empty, "MenuButton_Retina") == true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
			}
			break;
		case ScreenList.PEN_PURCHASE:
			GUI.Box (new Rect (0, 0, originalWidth, originalHeight), string.Empty, "NavSkinBackgroundHC_Retina");
			GUI.Box (new Rect (400, 230, 249.5f, 80), string.Empty, "PriceBar");
			GUI.Label (new Rect (420, 240, 200 , 50), PenInCart.Price.ToString(), "PriceText");
			// The preview slides at 40 per call toward x 345, from the left after the left arrow
			// or from the right after the right arrow.
			if(IsLoadingFromLeft){
				if(PenPreviewPosX<345){
					PenPreviewPosX = PenPreviewPosX + 40;
				}
				GUI.Box(new Rect(PenPreviewPosX, 375, 305, 116), string.Empty, "Pen_" + PenInCart.Id +  "Preview"); 
			}else{
				// Starting from originalWidth + 500 = 1524, it needs 30 steps to reach 324 and
				// then stops, since it is no longer above 345.
				if(PenPreviewPosX>345){
					PenPreviewPosX = PenPreviewPosX - 40;
				}
				GUI.Box(new Rect(PenPreviewPosX, 375, 305, 116), string.Empty, "Pen_" + PenInCart.Id +  "Preview"); 
			}
			
			if (GUI.Button (new Rect(845, 680, 141f, 51.5f), string.Empty, "MenuButton_Retina") == true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
			}
			// The price check comes first; with too little coin only the message is set and the
			// screen stays.
			if (GUI.Button (new Rect(600, 680, 192.5f, 51.5f), string.Empty, "PurchaseButton") == true) {
				PlayButtonSound();
				// DelegateForAppPurchase in this class always returns true, so a sufficient
				// balance deducts the price and returns to pen selection.
				if (CheckCurrentBalance (LevelManager.getInstance ().CurrentCoin)) {
					if(DelegateForAppPurchase()){
						// The setter appends this id to the stored ones, after the leading entry
						// that the unlock loops skip, so the new pen is unlocked there.
						LevelManager.getInstance ().PurchagedPens = PenInCart.Id.ToString ();
						LevelManager.getInstance ().CurrentCoin -= PenInCart.Price;
						CurrentScreen = ScreenList.HC_PENSELECTION;
					}
					// The share overlay is raised for any sufficient balance, inside the balance
					// check but outside the delegate check.
					fbDialogForPenUnlock = true;
				} else {
					notEnoughCoinMsg = "You don't have enough coins!";
				}
			}
			if (GUI.Button (new Rect(400, 680, 141f, 51.5f), string.Empty, "Back_Button") == true) {
				PlayButtonSound();
				notEnoughCoinMsg = string.Empty;
				CurrentScreen = ScreenList.HC_PENSELECTION;
			}
			float PenMass1 = PenInCart.Mass;
			
			GUI.Box(new Rect(107.0f, 690.0f, 50, 10), "MASS", "SpeedLabel_Retina");
			// This mass bar uses 80.5 per 2.5 mass, narrower than the selection screen's 162.5.
			GUI.Box (new Rect (170.0f, 700.0f, (80.5f) * (PenMass1 / 2.5f), 19), string.Empty, "MassBarBright_Retina");
			GUI.Label (new Rect (70, 180, 370, 50), "Current Coins : " + LevelManager.getInstance().CurrentCoin);
			GUI.Label (new Rect (400, 600, 500, 50), notEnoughCoinMsg);
			float LeftOffSet = 504f;
			NavButtonHeight = 129.5f; 
			NavButtonWidth = 99f;
			int penOffsetCount =0;
			foreach (Pen eachPen in LevelManager.getInstance().PenList.FindAll(s=>s.IsLocked==true)) {
				penOffsetCount ++;
			}
			LeftOffSet = LeftOffSet- (((NavButtonWidth+25)*penOffsetCount)/2);
			// Steps backwards through the currently locked pens and restarts the preview slide
			// from the left.
			if (GUI.Button (new Rect(115, 375, 75, 75), string.Empty, "ArrowLeft") == true) {
				PlayButtonSound();
				penIndex = LevelManager.getInstance().PenList.FindAll(s=>s.IsLocked==true).FindIndex(s=>s.Id==PenInCart.Id);
					// In C#, % keeps the sign of the dividend, so index 0 gives (0 - 1) % n = -1,
					// which the next line maps to the last index. For example, with 4 locked pens,
					// 0 becomes 3.
					penIndex = (penIndex-1)%LevelManager.getInstance().PenList.FindAll(s=>s.IsLocked==true).Count;
					if(penIndex == -1){
						penIndex = LevelManager.getInstance().PenList.FindAll(s=>s.IsLocked==true).Count -1;
					}
				PenInCart = LevelManager.getInstance().PenList.FindAll(s=>s.IsLocked==true)[Mathf.Abs(penIndex)];
				PenPreviewPosX = PenPreviewInitPos;
				IsLoadingFromLeft = true;			
				
			}
			// Steps forward with wraparound; for example, with 4 locked pens, index 3 becomes (3 +
			// 1) % 4 = 0.
			if (GUI.Button (new Rect((originalWidth-(115+75)), 375, 75, 75), string.Empty, "ArrowRight") == true) {
				PlayButtonSound();
				penIndex = LevelManager.getInstance().PenList.FindAll(s=>s.IsLocked==true).FindIndex(s=>s.Id==PenInCart.Id);
					penIndex = (penIndex+1)%LevelManager.getInstance().PenList.FindAll(s=>s.IsLocked==true).Count;
					PenInCart = LevelManager.getInstance().PenList.FindAll(s=>s.IsLocked==true)[penIndex];
					// Starts the preview off the right edge so it slides left toward 345.
					PenPreviewPosX = originalWidth+500;
					IsLoadingFromLeft = false;
				
			}
			
			break;
		case ScreenList.COIN_PURCHASE:
			GUI.Box(new Rect(0, 0, originalWidth, originalHeight), string.Empty, "NavigationBackStore");
			GUI.Box (new Rect (150, 170, 714.5f, 515), string.Empty, "ChoinPurchaseDialog");
			GUI.Label (new Rect (740, 180, 370, 50), LevelManager.getInstance().CurrentCoin.ToString());			
			GUI.Box (new Rect (690, 185, 40.5f,40.5f), string.Empty, "CoinIcon");
			float NewYPosition = 280.0f;
			print ("Pack Number" + ExampleLocalStoreInfo.VirtualCurrencyPacks.Count.ToString());
			int i =0;
				foreach (VirtualCurrencyPack item in ExampleLocalStoreInfo.VirtualCurrencyPacks) {
						// Each store pack is a button labelled with its name and market price; the
						// rows start at y 280, 70 apart.
						if (GUI.Button (new Rect (327, NewYPosition, 409.5f, 67), item.Name + " = " + item.MarketItem.Price + " $", "priceBg") == true) {
								PlayButtonSound ();
								// A failure from the store call is only logged, so the screen and
								// balance stay as they were.
								try {
										StoreController.BuyMarketItem (item.MarketItem.ProductId);

								} catch (Exception e) {
                                    UnityEngine.Debug.Log("SOOMLA/UNITY " + e.Message);
								}
						}
						i++;
						// i is incremented first, so only the first three packs (i = 1, 2, 3) get
						// a coin icon.
						if(i<4){
						GUI.Box (new Rect (337, NewYPosition+14, 40.5f, 40.5f), string.Empty, "CoinIcon");
						}
						NewYPosition = NewYPosition + 70;
				}
				if (GUI.Button (new Rect(845, 680, 141f, 51.5f), string.Empty, "MenuButton_Retina") == true) {
					StoreController.StoreClosing();
						PlayButtonSound ();
						CurrentScreen = ScreenList.HOME;
				}
				break;
		case ScreenList.MESSAGE_BOARD :
			ShowMessageBoard();
			break;
		case ScreenList.HELP :
			GUI.Box(new Rect((originalWidth-994.0f)/2, 190, 994, 565.5f), string.Empty, "HelpPopUp_Retina");
			if (GUI.Button (new Rect(912, 200, 82, 88), string.Empty, "HelpCloseBtn_Retina")==true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
			}
			break;
		case ScreenList.PROGRESSBAR :
			GUI.Box(new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ProgressBarEmpty");
			// The fill width is 925 * progress / 100; for example, 50 percent draws 462.5.
			GUI.Box(new Rect(53, 385, 925.0f*(ProgressBarProgress/100), 3), string.Empty, "ProgressBarFull");		
			// At 0.3 per OnGUI call, about 334 calls take the bar from 0 past 100.
			ProgressBarProgress = ProgressBarProgress + 0.3f;
			if(ProgressBarProgress > 100)
			{
				ProgressBarProgress = 100f;
				// Switching to GAME_SCREEN is driven only by the bar filling; InitGame has already
				// run 0.5 s after the bar started.
				CurrentScreen = ScreenList.GAME_SCREEN;
			}
			break;
		case ScreenList.FAKE_PROGRESS :
			// A zero-width bar shown during the 2-second wait in StartOnlineGameWithDelay.
			GUI.Box(new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ProgressBarEmpty");
			GUI.Box(new Rect(53, 385, 0, 3), string.Empty, "ProgressBarFull");		
			break;
		case ScreenList.SETTING:
			GUI.Box(new Rect((originalWidth-997.0f)/2, 190, 997, 565.5f), string.Empty, "SettingPopUp_Retina");
			if(GUI.Button(new Rect(30,200,81,84), string.Empty, "SettingCloseBtn_Retina")==true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
			}
			// The effects toggle is global through AudioListener (0 or 1). The button sound after
			// muting plays at volume 0.
			if (AudioListener.volume > 0) {
					if (GUI.Button (new Rect (550, 340, 51, 50), string.Empty, "CheckBoxSelected") == true) {
							AudioListener.volume = 0;
							PlayButtonSound ();
					}
			} else {
					if (GUI.Button (new Rect (550, 340, 51, 50), string.Empty, "CheckBox") == true) {
							AudioListener.volume = 1;
							PlayButtonSound ();
					}
			}
			
			// Music is toggled apart from effects by the music source's own volume, between 0 and
			// 0.5.
			if (BackgroundMusic.audio.volume > 0) {
					if (GUI.Button (new Rect (550, 413, 51, 50), string.Empty, "CheckBoxSelected") == true) {
							BackgroundMusic.audio.volume = 0;

					}
			} else {
					if (GUI.Button (new Rect (550, 413, 51, 50), string.Empty, "CheckBox") == true) {
							// Unmuting restores 0.5, not any earlier volume.
							BackgroundMusic.audio.volume = 0.5F;
					}
			}
			break;
		case ScreenList.CONNECTING_TO_SERVER :
			GUI.Box(new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box(new Rect(34.5f, 200, 955, 459.5f), string.Empty, "OnlineDialogBox");
			GUI.Box(new Rect(400, 354.25f, 500, 100), "Connecting to server....", "NormalText"); 
			break;
		case ScreenList.CONNECTION_FAILED :
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box (new Rect ((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			// The connection screens show whatever text ConnectionManager left in
			// MessageContainer.
			GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), ConnectionManager.getInstance().MessageContainer, "NormalTextCenter");
			if(GUI.Button(new Rect(460, 654.25f, 100, 70), "OK", "Button") == true)
			{
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
			}
			break;
		case ScreenList.CONNECTION_LOST:
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
				GUI.Box(new Rect((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), ConnectionManager.getInstance().MessageContainer, "NormalTextCenter");
			if(GUI.Button(new Rect(460, 654.25f, 100, 70), "OK", "Button") == true)
			{
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
			}
			break;
		case ScreenList.OPPONENT_QUIT:
			// OPPONENT_QUIT draws no full-screen background, so whatever lies behind stays visible
			// around the popup.
			GUI.Box(new Rect((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), ConnectionManager.getInstance().MessageContainer, "NormalTextCenter");
			if(GUI.Button(new Rect(460, 654.25f, 100, 70), "OK", "Button") == true)
			{
				PlayButtonSound();
				ConnectionManager.getInstance().JoinLobbyRoom();
				CurrentScreen = ScreenList.MAIN_LOBBY;
			}
			break;
		case ScreenList.ENTER_USER_NAME:
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box (new Rect ((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			if(GUI.Button(new Rect(30,200,81,84), string.Empty, "SettingCloseBtn_Retina")==true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
				ConnectionManager.getInstance().CloseConnection();
			}
			GUI.Box(new Rect(340, 220, 500, 100), "Enter your name", "NormalText"); 
			// Input is capped at 25 characters.
			EnteredUserName = GUI.TextField(new Rect(340, 300, 400, 70), EnteredUserName, 25);
			// The LOGIN button appears only for a non-blank name; the check is repeated on click,
			// and the untrimmed text is what gets sent.
			if(EnteredUserName.Trim() != string.Empty)
			if(GUI.Button(new Rect(490,554.25f,100,70), "LOGIN", "Button") == true)
			{
				if(EnteredUserName.Trim() != string.Empty)
				{
					PlayButtonSound();
					// Logs in with an empty password to ConnectionManager's zone and moves to the
					// lobby at once, without waiting for a login reply.
					ConnectionManager.getInstance().smartFox.Send(new LoginRequest(EnteredUserName,string.Empty,ConnectionManager.getInstance().zone));
					CurrentScreen = ScreenList.MAIN_LOBBY;
				}
			}
			GUI.Box(new Rect(200, 400, 500, 100), "Select your pen", "NormalText");
			NavButtonHeight = 129.5f; 
			NavButtonWidth = 99f;
			float LeftPosForPenSelectionOnLeft = 200;
			// Offers default pens at indices 1 to 5; GetRange throws if that list has fewer than
			// six entries. Cells are 124 apart starting at x 200.
			foreach (Pen eachPen in LevelManager.getInstance().GetDefaultPenList().GetRange(1,5)) {
				GUI.BeginGroup (new Rect (LeftPosForPenSelectionOnLeft, 450, NavButtonHeight,  NavButtonWidth));
				if(eachPen.Id == ConnectionManager.getInstance().LocalPen.Id ){
					GUI.Box (new Rect (20,20,64,53), string.Empty, "Pen_" + eachPen.Id.ToString ());
					GUI.Box(new Rect(0,0,136.5f,89), string.Empty, "PenBoxSelected_Retina");
				}else{
					if (GUI.Button (new Rect(0,0,(136.5f),89), string.Empty, "PenBox_Retina") == true) {
						PlayButtonSound();
						ConnectionManager.getInstance().LocalPen = eachPen;
					}
					GUI.Box (new Rect (20,20,64,53), string.Empty, "Pen_" + eachPen.Id.ToString ());
				}
				GUI.EndGroup();
				LeftPosForPenSelectionOnLeft = LeftPosForPenSelectionOnLeft + NavButtonWidth + 25;
			}
			break;
		case ScreenList.MAIN_LOBBY :
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box (new Rect ((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			if(GUI.Button(new Rect(30,200,81,84), string.Empty, "SettingCloseBtn_Retina")==true) {
				PlayButtonSound();
				CurrentScreen = ScreenList.HOME;
				ConnectionManager.getInstance().CloseConnection();
			}
			// The loop below skips the entry named like MySelf, so more than one attendee leaves
			// someone to invite.
			if(ConnectionManager.getInstance().LobbyAttendee.Count > 1)
			{
				GUI.Box(new Rect(340, 220, 500, 100), "Select a player and invite", "NormalText"); 
				count = 0;
				
				// Content height allows 61 per attendee, while rows are drawn 60 apart.
				LevelScrollPosition = GUI.BeginScrollView(new Rect(230,280,700,350),LevelScrollPosition,new Rect(0,0,650,61*ConnectionManager.getInstance().LobbyAttendee.Count));

				foreach (User us in ConnectionManager.getInstance().LobbyAttendee) {
					// count rises only for listed users, so rows stay packed after skipping this
					// user.
					if (us.Name != ConnectionManager.getInstance ().smartFox.MySelf.Name) {
						// Clicking the selected user clears RemoteUser, and the Invite button then
						// disappears.
						if(ConnectionManager.getInstance ().RemoteUser == us)
						{
							if (GUI.Button (new Rect(0,count*60,600, 60), us.Name, "LobbyItemSelected") == true) {
								ConnectionManager.getInstance ().RemoteUser = null;
							}
						}
						else
						{
							if (GUI.Button (new Rect(0,count*60,600, 60), us.Name, "LobbyItem") == true) {
								ConnectionManager.getInstance ().RemoteUser = us;
							}
						}
						count ++;
					}
				}
				GUI.EndScrollView();
				if (ConnectionManager.getInstance ().RemoteUser != null) {
					if (GUI.Button (new Rect(490,654.25f,100,70), "Invite", "Button") == true) {
						// The inviter hosts in a room named after itself: it leaves and rejoins if
						// that room exists, otherwise it creates a two-user room, whose second
						// argument asks SmartFox to join it on creation.
						if (ConnectionManager.getInstance ().smartFox.RoomManager.ContainsRoom (ConnectionManager.getInstance ().smartFox.MySelf.Name)) {
							ConnectionManager.getInstance ().smartFox.Send (new LeaveRoomRequest ());	
							ConnectionManager.getInstance ().smartFox.Send (new JoinRoomRequest (ConnectionManager.getInstance ().smartFox.MySelf.Name));
						} else {	
							RoomSettings settings = new RoomSettings (ConnectionManager.getInstance ().smartFox.MySelf.Name);
							// A limit of two keeps the room to host and invitee.
							settings.MaxUsers = 2;
							ConnectionManager.getInstance ().smartFox.Send (new LeaveRoomRequest ());
							ConnectionManager.getInstance ().smartFox.Send (new CreateRoomRequest (settings, true));	
						}
						// Two messages follow: "HOST_NAME" with the name appended directly, and
						// "PENID " with a space before the pen id.
						ConnectionManager.getInstance ().smartFox.Send (new PrivateMessageRequest ("HOST_NAME" + ConnectionManager.getInstance ().smartFox.MySelf.Name, ConnectionManager.getInstance ().RemoteUser.Id));
						ConnectionManager.getInstance ().smartFox.Send (new PrivateMessageRequest ("PENID " + ConnectionManager.getInstance ().LocalPen.Id.ToString (), ConnectionManager.getInstance ().RemoteUser.Id));
						ConnectionManager.getInstance ().MessageContainer = "Invitation sent. Please wait for his/her confirmation";				
						CurrentScreen = ScreenList.WAITING_FOR_INVITEE_RESPONSE;
					}
				}
			}
			else
			{
				GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), "There is no user in the lobby", "NormalTextCenter");
			}
			break;
		case ScreenList.WAITING_FOR_INVITEE_RESPONSE :
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box (new Rect ((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), ConnectionManager.getInstance().MessageContainer, "NormalTextCenter");
			if(GUI.Button(new Rect(400,654.25f,270,70), "Cancel invitation", "Button") == true)
			{
				// Cancelling tells the invitee, rejoins the lobby and returns there.
				ConnectionManager.getInstance().smartFox.Send(new PrivateMessageRequest("INVITATION_CANCELLED",ConnectionManager.getInstance().RemoteUser.Id));
				ConnectionManager.getInstance().JoinLobbyRoom();
				CurrentScreen = ScreenList.MAIN_LOBBY;
			}
			break;
		case ScreenList.GOT_INVITATION:
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box (new Rect ((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), ConnectionManager.getInstance().MessageContainer, "NormalTextCenter");
			if(GUI.Button(new Rect(390,654.25f,110,70), "YES", "Button") == true)
			{
				PlayButtonSound();
				// Accepting leaves any room named after this user, then joins the inviter's room,
				// which carries the inviter's name.
				if(ConnectionManager.getInstance().smartFox.RoomManager.ContainsRoom(ConnectionManager.getInstance().smartFox.MySelf.Name))
				{
					Room r = ConnectionManager.getInstance().smartFox.GetRoomByName(ConnectionManager.getInstance().smartFox.MySelf.Name);
					ConnectionManager.getInstance().smartFox.Send(new LeaveRoomRequest(r));
				}
				// The pen id is sent before acceptance, so the host has RemotePen by the time it
				// reacts to INVITATION_ACCEPTED.
				ConnectionManager.getInstance().smartFox.Send(new JoinRoomRequest(ConnectionManager.getInstance().RemoteUser.Name));
				ConnectionManager.getInstance().smartFox.Send(new PrivateMessageRequest("PENID " + ConnectionManager.getInstance().LocalPen.Id.ToString(),ConnectionManager.getInstance().RemoteUser.Id));
				ConnectionManager.getInstance().smartFox.Send(new PrivateMessageRequest("INVITATION_ACCEPTED",ConnectionManager.getInstance().RemoteUser.Id));
				// The accepting side waits 2 seconds on FAKE_PROGRESS before building players,
				// giving the room join time to finish.
				StartCoroutine(StartOnlineGameWithDelay());
			}
			if(GUI.Button(new Rect(580,654.25f,110,70), "NO", "Button") == true)
			{
				// Declining only notifies and returns to the lobby screen, without calling
				// JoinLobbyRoom.
				ConnectionManager.getInstance().smartFox.Send(new PrivateMessageRequest("INVITATION_DECLINED",ConnectionManager.getInstance().RemoteUser.Id));
				PlayButtonSound();
				CurrentScreen = ScreenList.MAIN_LOBBY;
			}
			break;
		case ScreenList.INVITATION_DECLINED :
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box (new Rect ((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), ConnectionManager.getInstance().MessageContainer, "NormalTextCenter");
			if(GUI.Button(new Rect(460,654.25f,100,70), "OK", "Button") == true)
			{
				ConnectionManager.getInstance().JoinLobbyRoom();
				CurrentScreen = ScreenList.MAIN_LOBBY;
			}
			break;
		case ScreenList.INVITATION_CANCELLED :
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box (new Rect ((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), ConnectionManager.getInstance().MessageContainer, "NormalTextCenter");
			if(GUI.Button(new Rect(460,654.25f,100,70), "OK", "Button") == true)
			{
				CurrentScreen = ScreenList.MAIN_LOBBY;
			}
			break;
		case ScreenList.UNABLE_TO_JOIN_LOBBY :
			GUI.Box( new Rect(0, 0, originalWidth, originalHeight), string.Empty, "ScreenBackground_Retina");
			GUI.Box (new Rect ((originalWidth-997)/2, 190, 997, 565.5f), string.Empty, "OnlinePopup");
			GUI.Box(new Rect((originalWidth-997)/2, 250, 997, 100.5f), ConnectionManager.getInstance().MessageContainer, "NormalTextCenter");
			if(GUI.Button(new Rect(460,654.25f,100,70), "OK", "Button") == true)
			{
				// A failed lobby join sends the player back to name entry instead of HOME.
				CurrentScreen = ScreenList.ENTER_USER_NAME;
			}
			break;
		default :
				break;
		}
		// Overlays are drawn after the switch so they sit on top of any screen except GAME_SCREEN,
		// which returned earlier.
		if (fbDialogForPenUnlock) {
						GUI.Box(new Rect(34.5f, 154.25f, 955, 459.5f), string.Empty, "FbSharePenUnlocked");
						if (GUI.Button (new Rect(600, 500, 141f, 51.5f), string.Empty, "FbShareButton") == true) {
								PlayButtonSound ();
								fbDialogForPenUnlock = false;
								Application.OpenURL ("https://www.facebook.com/dialog/feed?app_id=YOUR_FACEBOOK_APP_ID" +
			"& link=http://www.penfight.example/penfight.html" +
			"&  picture=http://media.penfight.example/penfight.png" +
			"&  name=Pen Fight" +
			"&  caption=I have unlock a pen in pen fight 3D! Try yourself " +
			"&  description=Challenge your buddies to a battle with your pen." +
			"Knock the others pens off the table. Last pen standing wins the round." +
			"&  redirect_uri=https://www.facebook.com/");
						}
						if (GUI.Button (new Rect(300, 500, 141f, 51.5f), string.Empty, "CancelButton") == true) {
								PlayButtonSound ();
								fbDialogForPenUnlock = false;
						}
				}
		// This overlay has no close button; the store button is its only exit.
		if (MatchLimitExceed) {
						GUI.Box(new Rect(34.5f, 154.25f, 955, 459.5f), string.Empty, "MatchLimitExceed");
						if (GUI.Button (new Rect(800, 500, 141f, 51.5f), string.Empty, "StoreButtonForRoundLimit") == true) {
								PlayButtonSound ();
								MatchLimitExceed = false;
								CurrentScreen = ScreenList.COIN_PURCHASE;
						}
				}
		}

	/// <summary>
	/// Decides roles by room name: the host created a room named after itself, so LastJoinedRoom
	/// matching MySelf means this device hosts. Both branches give the host Id 0 and list it first,
	/// so both devices agree on Ids and spawn points.
	/// </summary>
	public void StartOnlineGame()
	{
		print ("startonlinegame called ");
		List<Player> PlayerList = new List<Player> ();	
		Player host ,client;
		// RemoteUser and RemotePen must already be set from the lobby exchange, since both
		// branches dereference them.
		if (ConnectionManager.getInstance().smartFox.LastJoinedRoom.Name == ConnectionManager.getInstance().smartFox.MySelf.Name) {
						host = new Player (0, ConnectionManager.getInstance ().smartFox.MySelf.Name, PlayerTypes.LOCALPLAYER, 0);
						host.PlayerPen = LevelManager.getInstance ().GetPenById (ConnectionManager.getInstance ().LocalPen.Id);

						client = new Player (1, ConnectionManager.getInstance ().RemoteUser.Name, PlayerTypes.ONLINEPLAYER, 1);
						client.PlayerPen = LevelManager.getInstance ().GetPenById (ConnectionManager.getInstance ().RemotePen.Id);			
						PlayerList.Add (host);
						PlayerList.Add (client);	
						ConnectionManager.getInstance().MessageContainer = string.Empty;
						foreach (Room r in ConnectionManager.getInstance().smartFox.JoinedRooms)
						{
							ConnectionManager.getInstance ().MessageContainer += ConnectionManager.getInstance ().MessageContainer+" "+ r.Name;
						}
						// MessageContainer is finally left as "Yes: " plus the room name and own
						// name, marking which branch ran.
						ConnectionManager.getInstance().MessageContainer = "Yes: "+ConnectionManager.getInstance().smartFox.LastJoinedRoom.Name+string.Empty+ConnectionManager.getInstance().smartFox.MySelf.Name;
			
		} else {
						// On the joining side the remote user is the host, so it takes Id 0 and
						// the first spawn point.
						client = new Player (0, ConnectionManager.getInstance ().RemoteUser.Name, PlayerTypes.ONLINEPLAYER, 1);				
						client.PlayerPen = LevelManager.getInstance ().GetPenById (ConnectionManager.getInstance ().RemotePen.Id);
						host = new Player (1, ConnectionManager.getInstance ().smartFox.MySelf.Name, PlayerTypes.LOCALPLAYER, 0);
						host.PlayerPen = LevelManager.getInstance ().GetPenById (ConnectionManager.getInstance ().LocalPen.Id);				
						PlayerList.Add (client);
						PlayerList.Add (host);
						ConnectionManager.getInstance().MessageContainer = string.Empty;
						foreach (Room r in ConnectionManager.getInstance().smartFox.JoinedRooms)
							{
								ConnectionManager.getInstance ().MessageContainer += ConnectionManager.getInstance ().MessageContainer + " "+ r.Name;
							}	
						ConnectionManager.getInstance().MessageContainer = "NO: "+ConnectionManager.getInstance().smartFox.LastJoinedRoom.Name+string.Empty+ConnectionManager.getInstance().smartFox.MySelf.Name;
			
		}	
		StartCoroutine (ShowProgressBarAndInitGame (PlayerList));	

	}

	/// <summary>
	/// Shows FAKE_PROGRESS, waits 2 seconds, then builds the online match.
	/// </summary>
	public IEnumerator StartOnlineGameWithDelay()
	{	CurrentScreen = ScreenList.FAKE_PROGRESS;
		print ("call begin");
		// WaitForSeconds uses scaled time, so a zero Time.timeScale would hold this coroutine
		// here.
		yield return new WaitForSeconds(2f);
		print ("call online");

		this.StartOnlineGame();
	}

	/// <summary>
	/// Shows PROGRESSBAR for 10 seconds and then forces GAME_SCREEN, whatever the bar shows.
	/// </summary>
	public IEnumerator ShowProgressBar()
	{ 
		ProgressBarProgress =0;
		CurrentScreen = ScreenList.PROGRESSBAR;
		// The PROGRESSBAR case may switch to GAME_SCREEN earlier, once progress passes 100.
		yield return new WaitForSeconds (10);
		CurrentScreen = ScreenList.GAME_SCREEN;
	}

	/// <summary>
	/// Buys the product whose id is BundleInCart.Key as a string.
	/// </summary>
	public void PurchaseCoin(){
			StoreController.BuyMarketItem(BundleInCart.Key.ToString());
	}
	public void NetworkingProgressVisibility(bool Status){

	}

	/// <summary>
	/// The purchase branch calls this as its gate; returning true lets the coin deduction go ahead.
	/// </summary>
	public bool DelegateForAppPurchase()
	{
		return true;
	}


	/// <summary>
	/// Inclusive comparison: a price of 100 against a balance of 100 passes.
	/// </summary>
	private bool CheckCurrentBalance(float _balance)
	{
		if(PenInCart.Price <= _balance)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs on every OnGUI call while on MESSAGE_BOARD. A CPU in GameModel's players selects the
	/// single-player round and level result; otherwise it ranks players by elimination order.
	/// </summary>
	public void ShowMessageBoard()
	{
		GUI.Box(new Rect(34.5f, 154.25f, 955, 459.5f), string.Empty, "MsgPopupWindow");
		bool CpuPresent = false;
		string ResultMessage = string.Empty;
		// Stops at the first CPU found.
		foreach (Player p in GameModel.getInstance().Players) {
			if(p.PlayerType == PlayerTypes.CPU)
			{
				CpuPresent = true;
				break;
			}
		}
		if (CpuPresent)
		{
			// With no failed players, the method returns after the popup background, so none of
			// the buttons below, including Menu, are drawn.
			if(GameModel.getInstance().FailedPlayers.Count == 0)
				return;
			// Everyone failing counts as a tie.
			if(GameModel.getInstance().FailedPlayers.Count == GameModel.getInstance().Players.Count)
			{ //Tie condtion
				ResultMessage = "Tie";
				if (GUI.Button (new Rect (845, 680, 141f, 51.5f), string.Empty, "RetryButton") == true) {
					if(!IsMatchLimitExceed()){
						PlayButtonSound();
						CurrentScreen = ScreenList.GAME_SCREEN;
						StartCoroutine (ShowProgressBarAndInitGame (GameModel.getInstance().Players));
					}
				}
			}
			else if(GameModel.getInstance().FailedPlayers[0].PlayerType == PlayerTypes.CPU)
			{
					ResultMessage = "You win";
						if (isCoinWin) {
								Level level = LevelManager.getInstance ().GetLevelById (GameModel.getInstance ().FailedPlayers [0].PlayerPen.LevelId);
								// The payout tier uses the CPU pen's PlayerLongibility: up to 20,
								// 40 or 60 adds the matching bonus to WinCoin, and above 60 adds
								// WinCoin alone. For example, WinCoin 50, TweentySecBonus 30 and a
								// value of 15 give +80.
								if (GameModel.getInstance ().FailedPlayers [0].PlayerLongibility <= 20) {
										LevelManager.getInstance ().CurrentCoin +=	level.WinCoin + level.TweentySecBonus;
								} else if (GameModel.getInstance ().FailedPlayers [0].PlayerLongibility <= 40) {
										LevelManager.getInstance ().CurrentCoin +=	level.WinCoin + level.FourtySecBonus;
								} else if (GameModel.getInstance ().FailedPlayers [0].PlayerLongibility <= 60) {
										LevelManager.getInstance ().CurrentCoin +=level.WinCoin + level.SixtySecBonus;
								} else {
										LevelManager.getInstance ().CurrentCoin +=	level.WinCoin;
								}						
								// Clearing here stops the payout from repeating on the next OnGUI
								// call.
								isCoinWin = false;
						}
					}
			else{
				ResultMessage = "You lose";
				if (GUI.Button (new Rect (845, 680, 141f, 51.5f), string.Empty, "RetryButton") == true) {
					if(!IsMatchLimitExceed()){
						PlayButtonSound();
						CurrentScreen = ScreenList.GAME_SCREEN;
						StartCoroutine (ShowProgressBarAndInitGame (GameModel.getInstance().Players));
					}
				}
			}
			// Counts the InningsSequence entries equal to 1 among its first three; three wins
			// complete the level.
			if(ResultMessage ==  "You win")
			{
				int noOfInningWin = 0;
				for(int i=0;i<3;i++)
				{
					if(GameModel.getInstance().InningsSequence[i] == 1)
					{
						noOfInningWin ++;
					}
				}
				// The bonus shown here uses the same thresholds as the payout above, so the
				// display matches what was added.
				if(noOfInningWin == 3){
					GUI.Label(new Rect(370,270, 800, 50), "You have completed the level", "YouWinText");
					Level completedLevel = LevelManager.getInstance().GetLevelById(GameModel.getInstance().FailedPlayers[0].PlayerPen.LevelId);
					if (GameModel.getInstance ().FailedPlayers [0].PlayerLongibility <= 20) {
						GUI.Label (new Rect(452,350, 200, 50), "Time Bonus : " + completedLevel.TweentySecBonus, "BonusPointInfo");
					} else if (GameModel.getInstance ().FailedPlayers [0].PlayerLongibility <= 40) {
						GUI.Label (new Rect(452,350, 200, 50), "Time Bonus : " + completedLevel.FourtySecBonus.ToString(), "BonusPointInfo");
					} else if (GameModel.getInstance ().FailedPlayers [0].PlayerLongibility <= 60) {
						GUI.Label (new Rect(452,350, 200, 50), "Time Bonus : " + completedLevel.SixtySecBonus.ToString(), "BonusPointInfo");
					}else {
						GUI.Label (new Rect(452,350, 200, 50), "Time Bonus : 0", "BonusPointInfo");
					}
					
					GUI.Label (new Rect(450,400, 200, 50), "Level Bonus : " + completedLevel.WinCoin.ToString(), "BonusPointInfo");
					GUI.Label (new Rect(353,450, 200, 50), "Your Current Balance : " + LevelManager.getInstance().CurrentCoin, "BonusPointInfo");
					GUI.Label (new Rect(580,500, 200, 50), "Share with friends", "BonusPointInfo");
					
					if (GUI.Button (new Rect(800, 500, 141f, 51.5f), string.Empty, "FbShareButton") == true) {
						PlayButtonSound();
					Application.OpenURL ("https://www.facebook.com/dialog/feed?app_id=YOUR_FACEBOOK_APP_ID" +
						"& link=http://www.penfight.example/penfight.html" +
						"&  picture=http://media.penfight.example/penfight.png" +
						"&  name=Pen Fight" +
						"&  caption=I have won another round on pen fight 3D! Win the battle with your pen!" +
						"&  description=Challenge your buddies to a battle with your pen." +
						"Knock the others pens off the table. Last pen standing wins the round." +
						"&  redirect_uri=https://www.facebook.com/");
						}
					
					Player opponent = GameModel.getInstance ().Players.Find (p => p.PlayerType == PlayerTypes.CPU);
					// No Next Level button is drawn when the CPU pen's LevelId is 10.
					if (opponent.PlayerPen.LevelId != 10) {
					if (GUI.Button (new Rect(700, 680, 280f, 51.5f), string.Empty, "NextLevel") == true) {
						if(!IsMatchLimitExceed()){
							// A new level clears all three innings to -1 before the opponent's pen
							// is swapped.
							for(int i=0;i<3;i++)
							{
								GameModel.getInstance().InningsSequence[i] = -1;
							}
							PlayButtonSound();
							// The opponent keeps its Player object but gets the next level's
							// customised pen, and the same Players list is passed back to
							// InitGame.
							opponent.PlayerPen = LevelManager.getInstance().GetCustomizedPenByLevel(opponent.PlayerPen.LevelId + 1);
							CurrentScreen = ScreenList.GAME_SCREEN;
							StartCoroutine(ShowProgressBarAndInitGame(GameModel.getInstance().Players));
							isCoinWin = true;
						}
					}
					}	
					GUI.Box(new Rect(750, 170, 177.5f, 123), string.Empty, "LevelComplitedStamp");
					
					
				}
				else
				{
				if(noOfInningWin == 1){
					GUI.Label(new Rect(270,270, 800, 50), "You have completed FIRST round", "YouWinText");
					GUI.Label(new Rect(270,340, 800, 50), "Win three rounds sequentially to complete this level", "LevelInformation");
				}
				if(noOfInningWin == 2)
				{
					GUI.Label(new Rect(270,270, 800, 50), "You have completed SECOND round", "YouWinText");
					GUI.Label(new Rect(270,340, 800, 50), "Win three rounds sequentially to complete this level", "LevelInformation");
				}
				// Next Round keeps InningsSequence, so the wins so far carry over.
				if(GUI.Button(new Rect(700, 680, 280f, 51.5f), string.Empty, "NextRound") == true)
				{
					if(!IsMatchLimitExceed()){
						PlayButtonSound();
						CurrentScreen = ScreenList.GAME_SCREEN;
						StartCoroutine (ShowProgressBarAndInitGame (GameModel.getInstance().Players));
						isCoinWin = true;
					}
				} 
				}
				
			}
			else if(ResultMessage =="Tie"){
				GUI.Label(new Rect(550,270, 200, 50), "TIE", "YouWinText");
				GUI.Label(new Rect(270,340, 800, 50), "Win three rounds sequentially to complete this level", "LevelInformation");
				
			}
			else{
				GUI.Label(new Rect(370,270, 200, 50), "YOU LOST THE GAME", "YouWinText");
				GUI.Label(new Rect(270,340, 800, 50), "Win three rounds sequentially to complete this level", "LevelInformation");
			}
			// Draws one stamp per innings: -1 remaining, 1 won, 0 lost. Any lost innings also
			// draws the level-lost stamp.
			for(int i=0;i<3;i++)
			{
				string stampImage = "InningsRemain";
				if(GameModel.getInstance().InningsSequence[i] == -1)
				{
					stampImage =  "InningsRemain";
				}
				if(GameModel.getInstance().InningsSequence[i] == 1)
				{
					stampImage =  "InningsWin";
				}
				if(GameModel.getInstance().InningsSequence[i] == 0)
				{
					stampImage =  "InningsLose";
					// ResetStaticValues later clears all innings when any of them is 0, so one
					// loss restarts the three-round run.
					GUI.Box(new Rect(750, 170, 146, 123), string.Empty,  "LevelLostStamp");
		
				}
				GUI.Box(new Rect(470 + (65*i),200, 57, 57), string.Empty, stampImage);
			}
		}
		else
		{
			// Rows are listed bottom-up in order of elimination. For example, with three failed
			// players they sit at y 470, 405 and 340, and the winner's row goes at 275.
			float verticalOffsetForResult = 340f + ((GameModel.getInstance().FailedPlayers.Count-1) * (65f));
			foreach(Player p in GameModel.getInstance().FailedPlayers)
			{
				if(p == null)
				{
					break;
				}
				GUI.Label(new Rect(380, verticalOffsetForResult, 180, 60), p.Name, "PlayerNameBar");
				// Formats with "#.##" and swaps the dot for a colon; for example, 12.5 is shown as
				// "12:5 Sec.".
				GUI.Label(new Rect(550, verticalOffsetForResult, 180, 60), p.PlayerLongibility.ToString("#.##").Replace(".", ":") + " Sec." , "PlayerStayTime");
				verticalOffsetForResult = verticalOffsetForResult  - 65f;

			}
			Player winner = null;
			// The winner is the first player whose Id is not among the failed players; only that
			// one is drawn.
			foreach(Player p in GameModel.getInstance().Players)
			{
				if(p == null)
				{
					break;
				}
				// Matches by Id, not by reference.
				if(GameModel.getInstance().FailedPlayers.Find(s=> s.Id == p.Id)  == null)
				{
					GUI.Box(new Rect(380, verticalOffsetForResult, 180, 60), p.Name + " (Winner)", "PlayerNameBar");
					GUI.Label(new Rect(550, verticalOffsetForResult, 180, 60), p.PlayerLongibility.ToString("#.##").Replace(".", ":") + " Sec." , "PlayerStayTime");
					break;
				}
			}
			if(GUI.Button(new Rect(845, 680, 141f, 51.5f), string.Empty, "RetryButton") == true)
			{
				if(!IsMatchLimitExceed()){
					if(!ConnectionManager.getInstance().smartFox.IsConnected){
						PlayButtonSound();
						CurrentScreen = ScreenList.GAME_SCREEN;
						StartCoroutine(ShowProgressBarAndInitGame (GameModel.getInstance().Players));
					}else{
						
						// Online retry sets up the host room the same way as an invite, then asks
						// the opponent.
						if (ConnectionManager.getInstance ().smartFox.RoomManager.ContainsRoom (ConnectionManager.getInstance ().smartFox.MySelf.Name)) {
							ConnectionManager.getInstance ().smartFox.Send (new LeaveRoomRequest ());	
							ConnectionManager.getInstance ().smartFox.Send (new JoinRoomRequest (ConnectionManager.getInstance ().smartFox.MySelf.Name));
						} else {	
							RoomSettings settings = new RoomSettings (ConnectionManager.getInstance ().smartFox.MySelf.Name);
							settings.MaxUsers = 2;
							ConnectionManager.getInstance ().smartFox.Send (new LeaveRoomRequest ());
							ConnectionManager.getInstance ().smartFox.Send (new CreateRoomRequest (settings, true));	
						}
						// "PLAY_AGAIN" has the sender's name appended directly, the same pattern
						// as HOST_NAME.
						ConnectionManager.getInstance().smartFox.Send(new PrivateMessageRequest("PLAY_AGAIN" + ConnectionManager.getInstance().smartFox.MySelf.Name,ConnectionManager.getInstance().RemoteUser.Id));
						ConnectionManager.getInstance().MessageContainer = "Your request to play again is sent. Please wait for his/her confirmation";
						CurrentScreen = ScreenList.WAITING_FOR_INVITEE_RESPONSE;
					}
				}
			}
		}
		// Back to Lobby appears only while connected.
		if (ConnectionManager.getInstance ().smartFox.IsConnected) {
			if (GUI.Button (new Rect (145, 680, 280f, 70), "BACK TO LOBBY", "Button") == true) {
				ConnectionManager.getInstance ().JoinLobbyRoom ();
				CurrentScreen = ScreenList.MAIN_LOBBY;
				PlayButtonSound ();
			}
		}
		// Menu disconnects if online and clears innings, so the next level run starts fresh.
		if (GUI.Button (new Rect (445 , 680, 141f, 51.5f), string.Empty, "MenuButton_Retina") == true) {
			if(ConnectionManager.getInstance().smartFox.IsConnected){
				ConnectionManager.getInstance().smartFox.Disconnect();
			}
			for(int i=0;i<3;i++)
			{
				GameModel.getInstance().InningsSequence[i] = -1;
			}
			PlayButtonSound();
			CurrentScreen = ScreenList.HOME;
		}
	}
	//Coroutine to simulate delay in game loading
	public IEnumerator ShowProgressBarAndInitGame(List<Player> PlayerList)
	{
		// Resets progress and shows the bar first; InitGame runs 0.5 s later while the bar keeps
		// filling.
		ProgressBarProgress =0;
		CurrentScreen = ScreenList.PROGRESSBAR;
		// The short wait lets the progress screen draw before the pen prefabs load.
		yield return new WaitForSeconds (0.5f);
		this.InitGame (PlayerList);
	}
	
	
	
	/// <summary>
	/// Clears the previous match's pens, spawns one prefab per player in list order and then hands
	/// the list to GameModel. ResetStaticValues runs first, so failed players and network buffers
	/// are empty before the new pens exist.
	/// </summary>
	public void InitGame(List<Player> PlayerList)
	{
		ResetStaticValues();
		int j = 0;
		// Pens are named by player Id, so looking up names "0" to "3" removes up to four leftover
		// pens from an earlier match.
		for (int i = 0; i <= 3; i++) {
			if(GameObject.Find(i.ToString())!=null)
			{
				Destroy(GameObject.Find(i.ToString()));
			}
		}
		foreach (Player p in PlayerList) {
			// The prefab path is built from the pen Id; Resources.Load returns null for a missing
			// prefab and the cast then leaves a null object.
			GameObject PenInstance = 	(GameObject)Instantiate(Resources.Load("Prefeb/Pens/Pen_" + p.PlayerPen.Id.ToString()));
			// The j-th player in the list spawns at InitPosPen followed by j, so list order sets
			// each player's spawn point.
			PenInstance.transform.position = GameObject.Find ("InitPosPen"+j.ToString()).transform.position;
			// Naming by Id is what lets the next InitGame find and destroy this pen.
			PenInstance.name = p.Id.ToString();
								// Pen Kinetics Set Up
			UpdatePenPhysicsAccordingToPenAttribute(PenInstance, p.PlayerPen);	
			TextMesh Text = PenInstance.transform.FindChild("PlayerNameLabel").GetComponent<TextMesh>();
			// Removes the word "Player" from the label; for example, "Player 2" shows as " 2".
			Text.text = p.Name.Replace("Player", string.Empty);
			j ++;
			// Stores the start time in PlayerLongibility for each player.
			p.PlayerLongibility = Time.time;
		}
		// GameModel receives the list only after every pen exists.
		GameModel.getInstance().Players = PlayerList;
		GameModel.getInstance().ChangePenKineticProperty(true);
	}
	
	//Alters the pen kinetic property of the generated pen.
	public void UpdatePenPhysicsAccordingToPenAttribute(GameObject PenInstance, Pen PenAttribute)
	{
		// Only mass is copied from the pen data to the rigidbody.
		PenInstance.rigidbody.mass = PenAttribute.Mass;
	}
	
	public void ResetStaticValues()
	{
		// If any innings is a loss (0), all three are reset to -1; wins are kept only while there
		// is no loss.
		for(int i=0;i<3;i++)
		{
			if(GameModel.getInstance().InningsSequence[i] == 0)
			{
				print ("I am zero");
				for(int j=0;j<3;j++)
				{
					GameModel.getInstance().InningsSequence[j] = -1;
					print ("Resetted " + GameModel.getInstance().InningsSequence[j]);
				}
			}
		}
		// A fresh failed list is assigned before GameModel's own reset call.
		GameModel.getInstance().FailedPlayers = new List<Player>();
		GameModel.flashGameModelInstance();
		LevelManager.flashLevelManager();
		GameModel.getInstance().CurrentPlayerNumber = 1;
		UpdateFrame.MonitorPenMovement = true;
		GameModel.getInstance().CurrentlyHighlightedPen = -1;
		
		// Clears remote frame buffers and transform details so no earlier online match's data
		// carries into the new one.
		Array.Clear (ConnectionManager.getInstance().RemoteFrames, 0, ConnectionManager.getInstance().RemoteFrames.Length);
		ConnectionManager.getInstance().PenTransformDetails.Clear ();
	}

	/// <summary>
	/// Checks and counts in one step. The "unlimited" preference set to "true" bypasses it;
	/// otherwise the key is today's short date string in the current culture. Counts 0 to 49 pass
	/// and each pass adds one, so 50 matches are allowed per day.
	/// </summary>
	public bool IsMatchLimitExceed(){
		// The comparison is case-sensitive, so only the exact string "true" bypasses the limit.
		if (PlayerPrefs.GetString ("unlimited") == "true") {
						return false;
				}
		// Reaching 50 also raises MatchLimitExceed, which makes OnGUI show the limit overlay.
		if (PlayerPrefs.GetInt (DateTime.Now.ToShortDateString ()) >= 50) {
						MatchLimitExceed = true;
						return true;
				} else {
						MatchLimitExceed = false;
						// Only calls that return false add to the count.
						PlayerPrefs.SetInt (DateTime.Now.ToShortDateString (), PlayerPrefs.GetInt (DateTime.Now.ToShortDateString ()) + 1);
						return false;
				}
		}

	void Update()
	{
		if (CurrentScreen == ScreenList.HC_PENSELECTION) {
			// On the HC selection screen, a one-finger drag scrolls the level list by three times
			// the finger's vertical movement.
			if (Input.touchCount == 1) {
				Touch touch = Input.touches [0];
				if (touch.phase == TouchPhase.Moved) {
					LevelScrollPosition.y += touch.deltaPosition.y*3;
				}
			}
		}
	}
}

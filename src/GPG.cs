/*
 * Sets up Google Play Games at startup and routes sign-in, leaderboard score reports, achievement
 * unlocks and the leaderboard and achievement screens through Unity's Social API. Sign-in state
 * lives in isSignedIn. A successful Authenticate callback also raises isSigningIn, and Update
 * handles that flag on a later frame: it stores isSignedInGoogle in GameManager's saved game and
 * closes the ask-sign-in popup. The two Show methods check connectivity first. They then open the
 * platform screen, silently re-authenticate when the save says the player signed in before, or
 * open the popup asking to sign in.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.UI;

public class GPG : MonoBehaviour {

	/// <summary>
	/// Order matters: UnlockAchievement turns the int it receives back into an index into
	/// str_Ahievements, so each value must sit at the same position as its ID. NUMBER is not an
	/// achievement; it is the count (20) that sizes the array.
	/// </summary>
	public enum ACHIEVEMENT
	{
		STILLHUNGRY1,
		STILLHUNGRY2,
		STILLHUNGRY3,
		STILLHUNGRY4,
		STILLHUNGRY5,

		LIVERLONGER1,
		LIVERLONGER2,
		LIVERLONGER3,
		LIVERLONGER4,
		LIVERLONGER5,

		STRONGER1,
		STRONGER2,
		STRONGER3,
		STRONGER4,
		STRONGER5,

		GROWNUP1,
		GROWNUP2,
		GROWNUP3,
		GROWNUP4,
		GROWNUP5,

		NUMBER
	}

	/// <summary>
	/// Gates every report and screen call; it is set or cleared only by the Authenticate callback
	/// and GPGSignOut.
	/// </summary>
	public bool isSignedIn = false;

	/// <summary>
	/// Handoff from the Authenticate callback to Update, so the save and popup close happen once
	/// and are then cleared.
	/// </summary>
	public bool isSigningIn = false;

	private GameObject pop_AskSignIn;

	private string str_LeaderBoard;

	private string[] str_Ahievements;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		// The size comes from the enum, so the initializer must list exactly one ID per
		// achievement, in enum order.
		str_Ahievements = new string[(int)ACHIEVEMENT.NUMBER] {
			"YOUR_ACHIEVEMENT_ID_01",	//STILLHUNGRY1
			"YOUR_ACHIEVEMENT_ID_02",	//STILLHUNGRY2
			"YOUR_ACHIEVEMENT_ID_03",	//STILLHUNGRY3
			"YOUR_ACHIEVEMENT_ID_04",	//STILLHUNGRY4
			"YOUR_ACHIEVEMENT_ID_05",	//STILLHUNGRY5
			"YOUR_ACHIEVEMENT_ID_06",	//LIVERLONGER1
			"YOUR_ACHIEVEMENT_ID_07",	//LIVERLONGER2
			"YOUR_ACHIEVEMENT_ID_08",	//LIVERLONGER3
			"YOUR_ACHIEVEMENT_ID_09",	//LIVERLONGER4
			"YOUR_ACHIEVEMENT_ID_10",	//LIVERLONGER5
			"YOUR_ACHIEVEMENT_ID_11",	//STRONGER1
			"YOUR_ACHIEVEMENT_ID_12",	//STRONGER2
			"YOUR_ACHIEVEMENT_ID_13",	//STRONGER3
			"YOUR_ACHIEVEMENT_ID_14",	//STRONGER4
			"YOUR_ACHIEVEMENT_ID_15",	//STRONGER5
			"YOUR_ACHIEVEMENT_ID_16",	//GROWNUP1
			"YOUR_ACHIEVEMENT_ID_17",	//GROWNUP2
			"YOUR_ACHIEVEMENT_ID_18",	//GROWNUP3
			"YOUR_ACHIEVEMENT_ID_19",	//GROWNUP4
			"YOUR_ACHIEVEMENT_ID_20",	//GROWNUP5
		};

		//leaderboard ID
		str_LeaderBoard = "YOUR_LEADERBOARD_ID";
	}

	void Start()
	{
		isSigningIn = false;

		isSignedIn = false;

        // The configuration has to be initialized before Activate, which makes PlayGamesPlatform
        // the Social.Active implementation behind Social.localUser, ReportScore and
        // ReportProgress.
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder()
        // enables saving game progress.
        .EnableSavedGames()
        // requests the email address of the player be available.
        .RequestEmail()
        // requests a server auth code be generated so it can be passed to an
        //  associated back end server application and exchanged for an OAuth token.
        .RequestServerAuthCode(false)
        // requests an ID token be generated.  This OAuth token can be used to
        //  identify the player to other services such as Firebase.
        .RequestIdToken()
        .Build());

        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

		// GameObject.Find only returns active objects, so the popup must be active in the scene
		// when Start runs; it is hidden straight away.
		pop_AskSignIn = GameObject.Find("Pop_AskSignIn");

		pop_AskSignIn.SetActive (false);
    }

	// Update is called once per frame
	void Update () {
		if (isSigningIn) {
			GameManager.savedGame.isSignedInGoogle = true;
			GameManager.SaveGame ();
			pop_AskSignIn.GetComponent<ClosePopup> ().Pop_Disappear ();
			isSigningIn = false;
		}
	}

	void OnDestroy()
	{
		
	}

	public void Open_AskSignInPopup()
	{
		pop_AskSignIn.SetActive (true);

		// PlayerPrefs returns 0 when "Language" was never set. The value indexes myFonts and
		// shrinks the font by 6 per step (0 gives 30, 1 gives 24); 0 picks the first message and
		// any other value picks the second.
		int LanguageOrder = PlayerPrefs.GetInt ("Language");
		Text tempText = pop_AskSignIn.transform.Find ("Panel_Ask/Txt_Ask").GetComponent<Text> ();
		tempText.font = GameManager.myFonts [LanguageOrder];
		tempText.fontSize = 30 - 6 * LanguageOrder;
		if (LanguageOrder.Equals (0)) {
			tempText.text = "登录后，您将获得成就奖励。 ";
		} else {
			tempText.text = "구글서비스에 로그인하시면, 업적에 대한 보상을 받을 수 있습니다.";
		}

		GameManager.Set_Popup (GameManager.POPUP_IDX.ASKSIGNINGPG);
	}

	public void GPGSignIn()
	{
		// On failure isSigningIn stays false, so Update leaves the saved flag and the popup as
		// they are.
		Social.localUser.Authenticate ((bool success) => {
			if (success)
			{
				isSignedIn = true;
				isSigningIn = true;
				Debug.Log ("Successfully logged in.");
			}
			else
			{
				isSignedIn = false;
				Debug.Log ("Log in failed...");
			}
		});
	}

	/// <summary>
	/// Does nothing unless signed in; it reports the saved HighScore, not the current run's score.
	/// </summary>
	public void ScoreToLeaderboard()
	{
		if (isSignedIn) {
			Social.ReportScore (GameManager.savedGame.HighScore, str_LeaderBoard, (bool success) => {
				if (success) {
					Debug.Log ("score to leaderboard success.");
				} else {
					Debug.Log ("report score failed...");
				}
			});
		}
	}

	public void UnlockAchievement(int _achId)
	{
		if (isSignedIn) {
			// 100.0 reports the achievement as fully complete; _achId must be an ACHIEVEMENT value
			// below NUMBER or the array lookup throws.
			Social.ReportProgress (str_Ahievements[_achId], 100.0, (bool success) => {
				if (success) {
					Debug.Log ("reported progress: " + (ACHIEVEMENT)_achId);
				} else {
					Debug.Log ("report progress failed...");
				}
			});
		}
	}

	public void ShowScoreLeaderboard()
	{
		// With no network, the failure popup opens and nothing else is tried.
		if (Application.internetReachability.Equals (NetworkReachability.NotReachable)) {
			UIManager.open_PopFailed.Invoke ();
		} else {
			if (isSignedIn) {
				PlayGamesPlatform.Instance.ShowLeaderboardUI (str_LeaderBoard);
			} else {
				// A player who signed in before is re-authenticated without the popup; the
				// leaderboard is not opened by that callback, so it takes another call once
				// isSignedIn is true.
				if (GameManager.savedGame.isSignedInGoogle) {
					GPGSignIn ();
				} else {
					GameManager.Set_Popup (GameManager.POPUP_IDX.ASKSIGNINGPG);
					Open_AskSignInPopup ();
				}
			}
		}
	}

	public void ShowAchievments()
	{
		Debug.Log ("====>更多精彩预留");
        // Same decision chain as ShowScoreLeaderboard, ending in the achievements screen instead.
        if (Application.internetReachability.Equals (NetworkReachability.NotReachable)) {
			UIManager.open_PopFailed.Invoke ();
        } else {
			if (isSignedIn) {
				PlayGamesPlatform.Instance.ShowAchievementsUI ();
			} else {
				Debug.Log ("show achievements doesn't work." + GameManager.savedGame.isSignedInGoogle.ToString()
					+ ", " + GameManager.savedGame.isWantToSignIn.ToString ());
				if (GameManager.savedGame.isSignedInGoogle) {
					GPGSignIn ();
				} else {
					GameManager.Set_Popup (GameManager.POPUP_IDX.ASKSIGNINGPG);
					Open_AskSignInPopup ();
				}
			}
        }
	}

	public void GPGSignOut()
	{
		if (isSignedIn) {
			((PlayGamesPlatform)Social.Active).SignOut ();
			isSignedIn = false;
		}
	}
}

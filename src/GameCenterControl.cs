/*
 * Handles sign-in, achievement progress and the achievements screen through Unity's Social API,
 * with the Google Play Games platform activated in Awake. Login sets connect while authentication
 * is pending, sets loginflag on success and stores the outcome in the GAMECENTER preference. The
 * reporting and display methods return early until loginflag is set. The mode field drives the
 * display name and icon name properties.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GameCenterControl : SingletonMonoBehaviour<GameCenterControl> {

	public enum MODE
	{
		/// <summary>
		/// DEFAULT equals APPLE, so both are 0; GOOGLE is 1 and AMAZON is 2.
		/// </summary>
		DEFAULT = APPLE
		,APPLE = 0
		,GOOGLE
		,AMAZON
	}
	
	public enum STATUS
	{
		NONE = -1
		,CONNECT = 0
		,LOGIN
	}
	
	public GameObject AmazonGameCircle_prefab;
	bool connect;
	bool loginflag;
	public MODE mode; 
	string[] achievementIdsBkUp;
	
	public bool IsConnect{
		get{ return connect;}
	}
	public bool IsLogin{
		get{ return loginflag;}
	}
	public STATUS IsStatus{
		// Login is checked before connect, so the priority is LOGIN, then CONNECT, then NONE.
		get{ return IsLogin ? STATUS.LOGIN : IsConnect ? STATUS.CONNECT : STATUS.NONE;}
	}
	public MODE IsMode{
		get{ return mode;}
	}
	public string IsDetail{
		// Any mode not matched falls back to the APPLE value.
		get{ return mode == MODE.APPLE ? "GameCenter" : mode == MODE.GOOGLE ? "GooglePlus" : mode == MODE.AMAZON ? "GameCircle" : "GameCenter";}
	}
	public string IsIconName{
		get{ return mode == MODE.APPLE ? "gc001" : mode == MODE.GOOGLE ? "gc003" : mode == MODE.AMAZON ? "gc005" : "gc001";}
	}

	protected override void Awake(){
		base.Awake();

		DontDestroyOnLoad(gameObject); 
		mode = MODE.GOOGLE; 
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();
	}
	
	/// <summary>
	/// Login the specified first and achievementIds.
	/// first:		初回起動時のログイン抑止用
	/// achievementIds: 未取得の実績を全てリセットするので、そうしたい場合はセットする。
	/// </summary>
	public void Login(bool first = false, string[] achievementIds = null){
		
		if( IsLogin ){
			return;
		}
		if(first){
			// On a first-launch call, login is skipped if the GC_REFUSAL flag is set or the
			// GAMECENTER preference, true by default, is off.
			if(PlayerPrefControl.GetBool(PLAYERDATA.GC_REFUSAL, false) || !PlayerPrefControl.GetBool(PLAYERDATA.GAMECENTER, true)){
				return;
			}
		}

		if(Application.internetReachability == NetworkReachability.NotReachable){
			return;
		}
		
		connect = true;
		// A null or empty list keeps the list stored by an earlier call, which ResetAchieve uses.
		if(achievementIds != null && achievementIds.Length > 0){
			achievementIdsBkUp = achievementIds;
		}
		// The callback clears connect in both cases and writes the outcome to GAMECENTER, so a
		// failed sign-in also blocks later first-launch logins.
		Social.localUser.Authenticate( (bool success) =>{
			if(success){
				PlayerPrefControl.SetBool(PLAYERDATA.GAMECENTER, true);
				loginflag = true;
				connect = false;
			}
			else{
				PlayerPrefControl.SetBool(PLAYERDATA.GAMECENTER, false);
				connect = false;
			}
		});
	}

	/// <summary>
	/// Logout this instance.
	/// </summary>
	public void Logout(){
		if( !loginflag ){
			return;
		}
	}

	/// <summary>
	/// Resets the achieve.
	/// </summary>
	public void ResetAchieve(){
		if( !loginflag ){
			return;
		}
		if(achievementIdsBkUp != null && achievementIdsBkUp.Length > 0){
			foreach(string achievementId in achievementIdsBkUp){
				// Each stored ID is reported at zero progress, and the results are ignored.
				Social.ReportProgress(achievementId, 0.0F, (bool success) => {
				});
			}
		}
	}

	/// <summary>
	/// Sends the achieve.
	/// </summary>
	/// <param name="achievementId">Achievement identifier.</param>
	/// <param name="step">Step.</param>
	/// <param name="stepmax">Stepmax.</param>
	public void SendAchieve(string achievementId, float step=100, float stepmax=100)
	{
		if( !loginflag || achievementId == string.Empty){
			return;
		}
		step = Mathf.Abs(step);
		stepmax = Mathf.Abs(stepmax);
		if(stepmax == 0.0f){ stepmax = 100;}
		if(step > stepmax){ step = stepmax;}
		// Progress becomes a percentage. Step 3 of 5 gives 60, and step 150 of 100 is clamped to
		// 100. A stepmax of 0 is treated as 100, so the default arguments report 100.
		float work_step = step /stepmax * 100;
		
		Social.ReportProgress(achievementId, work_step, (bool success) => {
		});
		
	}

	/// <summary>
	/// Sends the score.
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="leaderboardId">Leaderboard identifier.</param>
	public void SendScore(int score, string leaderboardId)
	{
		if( !loginflag || leaderboardId == string.Empty){
			return;
		}
	}
	
	// 実績表示
	/// <summary>
	/// Shows the achievements.
	/// </summary>
	public void ShowAchievement()
	{
		if( !loginflag){
			return;
		}
		Social.ShowAchievementsUI();
	}
	
	//全ランキング表示
	/// <summary>
	/// Shows the score ranking.
	/// </summary>
	public void ShowScoreRanking()
	{	
		if( !loginflag){
			return;
		}
	}
	
	//指定ランキング表示
	/// <summary>
	/// Shows the score ranking.
	/// </summary>
	/// <param name="leaderboardId">Leaderboard identifier.</param>
	public void ShowScoreRanking(string leaderboardId)
	{	
		if( !loginflag || leaderboardId == string.Empty){
			return;
		}
	}
}

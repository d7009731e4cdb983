/*
 * Runs the game scene's UI and reports analytics for it: menus, the sound and vibration toggles,
 * score and stage display, and the flow at the end of a level with its timed revive offer. Unity
 * calls Awake to register the static instance, then Start. Start reads the saved settings from
 * GameDetails.instance, applies remote-config values for fonts, the skip delay and ad pacing,
 * checks the remove-ads purchase and may show an interstitial. Update runs the revive countdown
 * and the shop auto-close timer, and opens the quit panel on Escape. Other code reports a level's
 * end through LevelStatus, while most buttons go through ButtonMethod with a string key. Each
 * button logs a click through ButtonEvent to both analytics services.
 */
namespace Cysano
{

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;
	using Evvezo.Utils;
	using Firebase.Analytics;

	/// <summary>
	/// There should be one per scene. Other scripts reach it through the static instance, and the
	/// nested serializable groups expose its UI references in the inspector.
	/// </summary>
	public class GUIManager : MonoBehaviour
	{
		/// <summary>
		/// Set only while null. A manager destroyed by a scene reload compares equal to null under
		/// Unity's object equality, so the new scene's manager takes over.
		/// </summary>
		public static GUIManager instance;

		/// <summary>
		/// Holds AlreadyPurchased, which the store ownership callback in CheckRemoveAdsPurchase
		/// invokes.
		/// </summary>
		private MethodDelegate methodToCall;

		/// <summary>
		/// Font pairs that SetFontStyle chooses between by name.
		/// </summary>
		[SerializeField]
		private FontType helios;
		[SerializeField]
		private FontType stellar;

		[SerializeField]
		private MainMenu mainMenuUI;
		[SerializeField]
		private GameMenu gameMenuUI;
		[SerializeField]
		private LevelMenu levelMenuUI;
		[SerializeField]
		private ReviveMenu reviveMenuUI;
		[SerializeField]
		private QuitMenu quitMenuUI;
		/// <summary>
		/// Colour given to stage icons from index 0 through the current stage.
		/// </summary>
		[SerializeField]
		private Color stageActiveCol;
		/// <summary>
		/// Filled in proportion to the seconds left on the 3-second revive countdown.
		/// </summary>
		[SerializeField]
		private Image timerBar;
		[SerializeField]
		private int totalSongs;

		/// <summary>
		/// Mirrors the animator's SlideIn bool so that the Settings button toggles it.
		/// </summary>
		private bool settingOpen;
		/// <summary>
		/// While true, Update counts currentShopTimer down and hides the shop panel at zero.
		/// </summary>
		private bool shopActive;
		[SerializeField]
		private string gdprURL = "https://privacy.example/privacy-policy/";
		private List<Image> stageIconList;
		/// <summary>
		/// Set by other code through ObstacleOfFailure and sent in the song_fail event.
		/// </summary>
		private string obstacleOfFailure = string.Empty;

		private int score;
		/// <summary>
		/// Revive countdown state: Update calls TimerUI only while startTimer is true, and
		/// timerCount holds the seconds left.
		/// </summary>
		private bool startTimer;
		private float timerCount;
		/// <summary>
		/// Seconds the shop panel stays open after each Shop tap.
		/// </summary>
		private float shopTimer = 2f;
		private float currentShopTimer;

		private Font primaryFont;
		private Font secondayFont;

		/// <summary>
		/// Seconds of level play accumulated by Level over this manager's lifetime. A scene reload
		/// creates a new manager, so it starts again at zero.
		/// </summary>
		private float playedTime;
		/// <summary>
		/// Seconds spent in reward videos. It is subtracted from playedTime when a completed song
		/// is reported.
		/// </summary>
		private float videoWatchedTime;
		private float gameSpendTime;

		/// <summary>
		/// Timestamps taken from Time.realtimeSinceStartup. Each end reading is paired with the
		/// start reading to get a duration.
		/// </summary>
		private float levelStartTime;
		private float levelEndTime;
		private float videoAdsStartTime;
		private float videoAdsEndTime;

		/// <summary>
		/// Delay before the revive panel's skip button appears. currentSkipBtnTime is reset to it
		/// each time the panel opens.
		/// </summary>
		private float skipBtnTime;
		private float currentSkipBtnTime;

		public MainMenu _MainMenu
		{
			get
			{
				return mainMenuUI;
			}
		}
		public ReviveMenu _ReviveMenu
		{
			get
			{
				return reviveMenuUI;
			}
		}
		public LevelMenu _LevelMenu
		{
			get
			{
				return levelMenuUI;
			}
		}
		public string ObstacleOfFailure
		{
			get
			{
				return obstacleOfFailure;
			}
			set
			{
				obstacleOfFailure = value;
			}
		}

		public Text Infotext
		{
			get
			{
				return gameMenuUI.infotext;
			}
		}

		/// <summary>
		/// stageIconList is created here, so SetLevelSlider and UpdateStageStatus only work after
		/// Awake.
		/// </summary>
		void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
			stageIconList = new List<Image>();
		}

		/// <summary>
		/// Pushes session totals as user properties. The total game time is end minus start minus
		/// video time: a start of 10, an end of 310 and 60 seconds of video give 240.
		/// </summary>
		void OnApplicationQuit()
		{
			FirebaseAnalytics.SetUserProperty("screen", "GameScene");
			FirebaseAnalytics.SetUserProperty("song_buy", 11.ToString());
			FirebaseAnalytics.SetUserProperty("lvl", GameDetails.instance.playerLevel.ToString());
			GameDetails.instance.gameEndTime = Time.realtimeSinceStartup;
			GameDetails.instance.totalGameTime = GameDetails.instance.gameEndTime - GameDetails.instance.gameStartTime - GameDetails.instance.totalVideoTime;

			// Truncates toward negative infinity, so 240.9 seconds is reported as 240.
			int totalTime = Mathf.FloorToInt(GameDetails.instance.totalGameTime);
			FirebaseAnalytics.SetUserProperty("total_Time", totalTime.ToString());

			int totalPlayTime = Mathf.FloorToInt(GameDetails.instance.totalPlayingTime);
			FirebaseAnalytics.SetUserProperty("play_Time", totalPlayTime.ToString());

			int sessionDuration = Mathf.FloorToInt(GameDetails.instance.gameEndTime - GameDetails.instance.gameStartTime);
			FirebaseAnalytics.SetUserProperty("session_duration", sessionDuration.ToString());
			// A session is counted and saved only when it lasts over 30 whole seconds.
			if (sessionDuration > 30)
			{
				GameDetails.instance.totalSessions++;
				GameDetails.instance.Save();
				FirebaseAnalytics.SetUserProperty("session", GameDetails.instance.totalSessions.ToString());
			}

			FirebaseAnalytics.SetUserProperty("videoads_finish", GameDetails.instance.totalRewardAdsFinished.ToString());
			FirebaseAnalytics.SetUserProperty("videoads_show", GameDetails.instance.totalRewardAdsShown.ToString());
			FirebaseAnalytics.SetUserProperty("videoads_click", GameDetails.instance.totalClickOnRewardAds.ToString());
			FirebaseAnalytics.SetUserProperty("fullads_show", GameDetails.instance.totalFullAdsShown.ToString());
			FirebaseAnalytics.SetUserProperty("fullads_finish", GameDetails.instance.totalFullAdsFinished.ToString());
			FirebaseAnalytics.SetUserProperty("fullads_click", GameDetails.instance.totalClickOnFullAds.ToString());
			FirebaseAnalytics.SetUserProperty("bannerads_click", GameDetails.instance.bannerAdsClicked.ToString());
			FirebaseAnalytics.SetUserProperty("bannerads_show", GameDetails.instance.bannerAdsShow.ToString());
			FirebaseAnalytics.SetUserProperty("song_end", GameDetails.instance.songEnd.ToString());
			FirebaseAnalytics.SetUserProperty("song_start", GameDetails.instance.songStart.ToString());
		}

		/// <summary>
		/// Runs on every scene load, including the reloads triggered by Play and Home, so the
		/// per-run counters below start fresh each time.
		/// </summary>
		void Start()
		{
			FirebaseAnalytics.SetUserProperty("cown", GameDetails.instance.diamonds.ToString());

			// Stage progress and diamonds earned count per run. Diamonds are added to the banked
			// total only in Level or on the no-video failure path.
			GameDetails.instance.totalStagesCompleted = 0;
			GameDetails.instance.currenDiamondEarned = 0;

			GameDetails.instance.gameStarted = false;

			SetFontStyle();

			// Shows banked diamonds only. UpdateDiamond later adds the amount earned in this run.
			gameMenuUI.diamondText.text = string.Empty + GameDetails.instance.diamonds;
			gameMenuUI.infotext.gameObject.SetActive(true);

			// AudioListener.volume mutes all audio globally. The cross icon is shown while sound
			// is off.
			if (GameDetails.instance.isMusicOn)
			{
				AudioListener.volume = 1;
				mainMenuUI.soundCross.SetActive(false);
			}
			else
			{
				AudioListener.volume = 0;
				mainMenuUI.soundCross.SetActive(true);
			}

			if (GameDetails.instance.isVibrationOn)
			{
				mainMenuUI.vibrationCross.SetActive(false);
			}
			else
			{
				mainMenuUI.vibrationCross.SetActive(true);
			}

			// A remote value that reads as a number (with a dot for decimals) replaces the default
			// skip delay. An empty or unreadable value keeps ConfigScript's value.
			string skipTimeValue = FirebaseManager.instance.GetStringValueRemoteConfig("SKIP_BUTTON_TIME");
			float skipTime;
			if (float.TryParse(skipTimeValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out skipTime))
			{
				ConfigScript.SKIP_BUTTON_TIME = skipTime;
			}
			// Kept separately so that each opening of the revive panel restarts the skip countdown
			// from the same value.
			skipBtnTime = ConfigScript.SKIP_BUTTON_TIME;
			currentSkipBtnTime = skipBtnTime;

			// May switch ads off later, from the store callback, if the remove-ads item is already
			// owned.
			CheckRemoveAdsPurchase();
			Debug.Log("[GUIManager] Return");

			// The delays must be loaded before ShowInterstitial reads them.
			SetInterstitialConfig();
			ShowInterstitial();
		}

		/// <summary>
		/// Both timers use Time.deltaTime, which is scaled. While the quit panel holds timeScale at
		/// 0 they stop advancing.
		/// </summary>
		void Update()
		{
			if (startTimer)
			{
				TimerUI();
			}

			if (shopActive)
			{
				ShopTimer();
			}
			// The activeInHierarchy check stops a second Escape from re-pausing while the panel is
			// already open. ContinueGame closes it and restores timeScale.
			if (Input.GetKeyDown(KeyCode.Escape) && !quitMenuUI.quitPanel.activeInHierarchy)
			{

				quitMenuUI.quitPanel.SetActive(true);
				Time.timeScale = 0;
			}
		}

		/// <summary>
		/// Guarded by gameStarted, so repeat taps do nothing until Start clears the flag on the
		/// next scene load.
		/// </summary>
		public void DeactivateMainMenu()
		{
			if (!GameDetails.instance.gameStarted)
			{

				ButtonEvent("playBtn_click", "playButton");

				GameDetails.instance.songStart++;
				GameDetails.instance.Save();
				Dictionary<string, object> cParmam = new Dictionary<string, object>();

				string musicName = BaseScript.instance.CurrentLevelInfo.MusicName;
				cParmam.Add("name", musicName);
				int musicIndex = SoundManager.instance.GetMusicIndex(musicName);
				cParmam.Add("level", musicIndex);

				cParmam.Add("unlock", "Default:unlocked automatically");
				AnalyticService.Instance.LogEvent("song_start", cParmam, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
				FirebaseManager.Instance.LogEvent("song_start", cParmam);

				// Start of the timed span that Level closes.
				levelStartTime = Time.realtimeSinceStartup;

				// Counts toward the MAXGAMES_INTERSTITIAL_DELAY threshold in ShowInterstitial,
				// which resets it when an interstitial is shown.
				GameDetails.instance.gamesPlayed++;

				GameDetails.instance.gameStarted = true;

				StartCoroutine(DeactivateMainMenuCoroutine());
			}
		}

		/// <summary>
		/// Gives the Deactivate animation 0.2 scaled seconds before the menu panel is hidden.
		/// </summary>
		IEnumerator DeactivateMainMenuCoroutine()
		{
			gameMenuUI.infotext.gameObject.SetActive(false);
			mainMenuUI.mainMenuAnim.SetBool("Deactivate", true);

			yield return new WaitForSeconds(0.2f);

			mainMenuUI.menuPanel.SetActive(false);
		}

		/// <summary>
		/// Called each frame while startTimer is true. For example, 1.5 seconds left gives a fill
		/// of 0.5. At zero it ends the countdown, hides the revive panel and shows the failure
		/// screen.
		/// </summary>
		void TimerUI()
		{
			timerCount -= Time.deltaTime;
			timerBar.fillAmount = timerCount / 3f;

			if (timerCount <= 0)
			{
				startTimer = false;
				reviveMenuUI.continuePanel.SetActive(false);
				LevelFailedUI();
			}

			// The skip button appears once the skip delay runs out. With a 2-second delay, it
			// shows when 1 second remains on the 3-second bar.
			currentSkipBtnTime -= Time.deltaTime;
			if (currentSkipBtnTime <= 0 && !reviveMenuUI.skipBtn.activeInHierarchy)
			{
				reviveMenuUI.skipBtn.SetActive(true);
			}
		}

		/// <summary>
		/// Hides the shop panel once shopTimer seconds have passed since the last Shop tap. Another
		/// tap restarts the count.
		/// </summary>
		void ShopTimer()
		{
			currentShopTimer -= Time.deltaTime;

			if (currentShopTimer <= 0)
			{
				shopActive = false;
				mainMenuUI.shopPanel.SetActive(false);
			}
		}

		/// <summary>
		/// Sends the same single-entry dictionary, keyed "name", to both analytics services.
		/// </summary>
		public void ButtonEvent(string eventName, string btnName)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("name", btnName);
			AnalyticService.Instance.LogEvent(eventName, parameters, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
			FirebaseManager.Instance.LogEvent(eventName, parameters);
		}

		/// <summary>
		/// Dispatches on exact, case-sensitive keys. An unknown key does nothing.
		/// </summary>
		public void ButtonMethod(string value)
		{

			// Logs next or retry from levelFailed. Retry clears the score, while next keeps it so
			// that it carries into the following level. The reload then rebuilds the scene and
			// this manager.
			if (value == "Play")
			{
				if (!GameDetails.instance.levelFailed)
				{
					ButtonEvent("nextBtn_click", "nextButton");
				}
				else if (GameDetails.instance.levelFailed)
				{
					ButtonEvent("retryBtn_click", "retryButton");
					GameDetails.instance.currentScore = 0;
				}

				GameDetails.instance.levelCompleted = false;
				GameDetails.instance.levelFailed = false;
				SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			}
			else if (value == "Home")
			{
				// Home clears the score but otherwise reloads the same scene as Play.
				ButtonEvent("homeBtn_click", "homeButton");

				GameDetails.instance.currentScore = 0;
				GameDetails.instance.levelCompleted = false;
				GameDetails.instance.levelFailed = false;

				SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			}
			else if (value == "Settings")
			{
				ButtonEvent("settingsBtn_click", "settingsButton");
				if (settingOpen)
				{
					settingOpen = false;
					mainMenuUI.mainMenuAnim.SetBool("SlideIn", settingOpen);
				}
				else if (!settingOpen)
				{
					settingOpen = true;
					mainMenuUI.mainMenuAnim.SetBool("SlideIn", settingOpen);
				}
			}
			else if (value == "Shop")
			{
				// Opens the shop panel and starts or restarts the auto-close countdown.
				ButtonEvent("shopBtn_click", "shopButton");
				currentShopTimer = shopTimer;
				shopActive = true;
				mainMenuUI.shopPanel.SetActive(true);
			}
			else if (value == "Sound")
			{
				ButtonEvent("soundBtn_click", "soundButton");
				// Flips the saved music flag, global volume and cross icon together, then persists
				// the change.
				if (GameDetails.instance.isMusicOn)
				{
					GameDetails.instance.isMusicOn = false;
					AudioListener.volume = 0;
					mainMenuUI.soundCross.SetActive(true);
				}
				else
				{
					GameDetails.instance.isMusicOn = true;
					AudioListener.volume = 1;
					mainMenuUI.soundCross.SetActive(false);
				}

				GameDetails.instance.Save();
			}
			else if (value == "Vibration")
			{
				ButtonEvent("vibrationBtn_click", "vibrationButton");
				if (GameDetails.instance.isVibrationOn)
				{
					GameDetails.instance.isVibrationOn = false;
					mainMenuUI.vibrationCross.SetActive(true);
				}
				else
				{
					GameDetails.instance.isVibrationOn = true;
					mainMenuUI.vibrationCross.SetActive(false);
				}

				GameDetails.instance.Save();
			}
			else if (value == "ReviveVideo")
			{

				// The success and fail callbacks are local functions. The video's duration is
				// measured from videoAdsStartTime, which RewardVideoTapped records.
				AdHelper.Instance.ShowRewardVideo(
					RewardType.Continue,
					() => success(),
					() => fail()
				);

				// Counts the finished ad and adds its duration to both video totals. It sets
				// rewardAdsShown so that the next interstitial also waits for
				// REWARD_INTERSTITIAL_DELAY, then restores play the same way Revive does.
				void success()
				{
					GameDetails.instance.totalRewardAdsFinished++;
					GameDetails.instance.Save();

					videoAdsEndTime = Time.realtimeSinceStartup;
					videoWatchedTime += (videoAdsEndTime - videoAdsStartTime);
					GameDetails.instance.totalVideoTime += (videoAdsEndTime - videoAdsStartTime);

					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add("reward", "Revive");

					AnalyticService.Instance.LogEvent("videoads_finish", parameters, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
					FirebaseManager.Instance.LogEvent("videoads_finish", parameters);

					GameDetails.instance.rewardAdsCompleted = true;
					GameDetails.instance.rewardAdsShown = true;

					levelMenuUI.levelPanel.SetActive(false);
					reviveMenuUI.continuePanel.SetActive(false);
					gameMenuUI.currentLevelText.gameObject.SetActive(true);
					gameMenuUI.scoreText.gameObject.SetActive(true);
					gameMenuUI.stageIndicator.SetActive(true);

					// Refills the player's balls to BallScore.
					PlayerScript.instance.CurrentBalls = PlayerScript.instance.BallScore;

					FindObjectOfType<PlayerScript>().CanShoot = true;
					GameDetails.instance.levelFailed = false;

					SoundManager.instance.ReviveMusic(GameDetails.instance.currentStage);
				}

				// The watched time still counts toward the video totals. The countdown ends and
				// the failure screen is shown.
				void fail()
				{
					videoAdsEndTime = Time.realtimeSinceStartup;
					videoWatchedTime += (videoAdsEndTime - videoAdsStartTime);
					GameDetails.instance.totalVideoTime += (videoAdsEndTime - videoAdsStartTime);
					startTimer = false;
					reviveMenuUI.continuePanel.SetActive(false);
					LevelFailedUI();
				}
			}
			else if (value == "DiamondRevive")
			{
				// Stops the countdown before reviving, so TimerUI cannot show the failure screen
				// afterward.
				startTimer = false;
				Revive();
			}
			else if (value == "CloseRevivePanel")
			{
				// Declining the revive may show an interstitial, subject to ShowInterstitial's
				// pacing, before the failure screen.
				ButtonEvent("closeRevivePanelBtn_click", "closeRevivePanelButton");
				startTimer = false;
				reviveMenuUI.continuePanel.SetActive(false);
				ShowInterstitial();
				LevelFailedUI();
			}
			else if (value == "Leaderboard")
			{
				ButtonEvent("leaderboardBtn_click", "leaderboardButton");
			}
			else if (value == "Rate")
			{
				Debug.Log("Game Link:" + ConfigManager.Instance.ConfigGameSetting.LINK_GAME);
				Application.OpenURL(ConfigManager.Instance.ConfigGameSetting.LINK_GAME);
				ButtonEvent("rateBtn_click", "rateButton");
			}
			else if (value == "GDPR")
			{
				Application.OpenURL(gdprURL);
				ButtonEvent("gdprBtn_click", "gdprButton");
			}
			else if (value == "ContinueGame")
			{
				// Undoes the pause that Update applied when the quit panel opened.
				Time.timeScale = 1f;
				quitMenuUI.quitPanel.SetActive(false);
				ButtonEvent("continuegameBtn_click", "continuegameButton");
			}

			else if (value == "QuitGame")
			{
				ButtonEvent("quitgameBtn_click", "quitgameButton");
				Application.Quit();
			}
			else if (value == "RemoveAds")
			{
				ButtonEvent("removeAdsBtn_click", "removeAdsButton");
				Debug.Log("[GUIManager] Product ID:" + IAPService.REMOVE_ADS_PRODUCT_ID);
				// PurchaseComplete runs only when the store reports the purchase as bought.
				IAPService.Instance.BuyItemWithProductID(IAP_ITEM.REMOVE_ADS, bought => { if (bought) PurchaseComplete(); });
			}
			else if (value == "Restored")
			{
				ButtonEvent("restoredBtn_click", "restoredButton");
				// The result of the restore is not handled in this method.
				IAPService.Instance.RestorePurchased();
			}
		}

		/// <summary>
		/// Turns ads off persistently, hides the button and reports the price. totalIAPRevenue is
		/// set to the price rounded up rather than added to, so 2.49 becomes 3.
		/// </summary>
		public void PurchaseComplete()
		{
			Debug.Log("Remove Ads Purchased");
			GameDetails.instance.canShowAds = false;
			GameDetails.instance.Save();
			mainMenuUI.noAdsBtn.SetActive(false);

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("name", "removeAds");
			float productPrice = IAPService.Instance.GetUSDPrice("com.evvezo.pamaspaceballz.noads");
			parameters.Add("value", productPrice.ToString());

			AnalyticService.Instance.LogEvent("iap_click", parameters, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
			FirebaseManager.Instance.LogEvent("iap_click", parameters);

			GameDetails.instance.totalIAPRevenue = Mathf.CeilToInt(productPrice);

			FirebaseAnalytics.SetUserProperty("iapltv", GameDetails.instance.totalIAPRevenue.ToString());
		}

		/// <summary>
		/// Applies the same no-ads state as PurchaseComplete, without analytics.
		/// </summary>
		private void AlreadyPurchased()
		{
			Debug.Log("Remove Ads Purchased");
			GameDetails.instance.canShowAds = false;
			GameDetails.instance.Save();

			mainMenuUI.noAdsBtn.SetActive(false);
		}

		/// <summary>
		/// If ads are already off, the button is hidden without asking the store. Otherwise
		/// AlreadyPurchased runs only when the store reports ownership.
		/// </summary>
		private void CheckRemoveAdsPurchase()
		{
			methodToCall = new MethodDelegate(AlreadyPurchased);

			if (!GameDetails.instance.canShowAds)
			{
				mainMenuUI.noAdsBtn.SetActive(false);
			}
			else
			{
				IAPService.Instance.IsPurachaseWithProductID(IAPService.REMOVE_ADS_PRODUCT_ID, owned => { if (owned) methodToCall(); });
			}
		}

		/// <summary>
		/// Switches ads off and saves, but only if they are currently on.
		/// </summary>
		private void SetValues()
		{
			if (GameDetails.instance.canShowAds)
			{
				GameDetails.instance.canShowAds = false;
				GameDetails.instance.Save();
			}
		}

		/// <summary>
		/// Stops the countdown so that it cannot end the level while the video plays, and records
		/// the video start for the revive callbacks.
		/// </summary>
		public void RewardVideoTapped()
		{

			startTimer = false;
			ButtonEvent("reviveVideoBtn_click", "reviveVideoButton");
			videoAdsStartTime = Time.realtimeSinceStartup;
			GameDetails.instance.totalClickOnRewardAds++;
			GameDetails.instance.Save();
		}

		/// <summary>
		/// Earnings stay separate from banked diamonds until Level adds them. The display shows the
		/// sum, so 100 banked plus 5 earned shows 105.
		/// </summary>
		public void UpdateDiamond(int value)
		{
			GameDetails.instance.currenDiamondEarned += value;
			gameMenuUI.diamondText.text = string.Empty + ((GameDetails.instance.diamonds + GameDetails.instance.currenDiamondEarned).ToString());
		}

		/// <summary>
		/// Hides the end panels, shows the in-game HUD, refills the balls, re-enables shooting,
		/// clears the failed flag and resumes the music from the current stage.
		/// </summary>
		public void Revive()
		{
			levelMenuUI.levelPanel.SetActive(false);
			reviveMenuUI.continuePanel.SetActive(false);
			gameMenuUI.currentLevelText.gameObject.SetActive(true);
			gameMenuUI.scoreText.gameObject.SetActive(true);
			gameMenuUI.stageIndicator.SetActive(true);

			PlayerScript.instance.CurrentBalls = PlayerScript.instance.BallScore;

			FindObjectOfType<PlayerScript>().CanShoot = true;
			GameDetails.instance.levelFailed = false;

			SoundManager.instance.ReviveMusic(GameDetails.instance.currentStage);
		}

		public void RewardFailed()
		{
			LevelFailedUI();
		}

		/// <summary>
		/// Shows the level number counting from 1, then creates totalStage icons under the stage
		/// indicator. currentStage must be below totalStage, or the colouring loop indexes past the
		/// list.
		/// </summary>
		public void SetLevelSlider(int totalStage)
		{

			string currLevelText = ConfigManager.instance.ConfigLocalization.GetTextByID(7);
			gameMenuUI.currentLevelText.text = currLevelText + " " + (GameDetails.instance.playerLevel + 1).ToString();

			gameMenuUI.scoreText.text = string.Empty + GameDetails.instance.currentScore;

			gameMenuUI.currentLevelText.gameObject.SetActive(true);
			gameMenuUI.scoreText.gameObject.SetActive(true);
			gameMenuUI.stageIndicator.SetActive(true);

			for (int i = 0; i < totalStage; i++)
			{
				GameObject stageIc = Instantiate(gameMenuUI.stageIconPrefab);
				stageIc.transform.SetParent(gameMenuUI.stageIndicator.transform);
				stageIconList.Add(stageIc.GetComponent<Image>());
			}

			// For example, a currentStage of 2 colours icons 0, 1 and 2.
			for (int i = 0; i <= GameDetails.instance.currentStage; i++)
			{
				stageIconList[i].color = stageActiveCol;
			}
		}

		/// <summary>
		/// Both branches add value to the score. A bonus also shows the pop-up text.
		/// </summary>
		public void ScoreUpdate(int value, bool bonus = false)
		{

			if (bonus)
			{
				GameDetails.instance.currentScore += value;
				BonusScore();
			}
			else
			{
				GameDetails.instance.currentScore += value;
			}

			gameMenuUI.scoreText.text = string.Empty + GameDetails.instance.currentScore;
		}

		/// <summary>
		/// The pop-up's number comes from the level, not from the value added: a playerLevel of 4
		/// shows +50.
		/// </summary>
		private void BonusScore()
		{
			GameObject bonus = ObjectPooling.instance.GetPooledObject("BonusScoreText");
			string lvlCompleteText = ConfigManager.instance.ConfigLocalization.GetTextByID(13);
			bonus.GetComponent<Text>().text = lvlCompleteText + "\n+" + ((GameDetails.instance.playerLevel + 1) * 10).ToString();
			bonus.transform.SetParent(gameMenuUI.gamePanel.transform);
			bonus.SetActive(true);
			bonus.GetComponent<Text>().font = primaryFont;
		}

		/// <summary>
		/// Colours icons up to the current stage and never resets earlier ones.
		/// </summary>
		public void UpdateStageStatus()
		{
			for (int i = 0; i <= GameDetails.instance.currentStage; i++)
			{
				stageIconList[i].color = stageActiveCol;
			}
		}

		/// <summary>
		/// true reports a completed level and false a failed one. Level does the work after a
		/// one-second delay.
		/// </summary>
		public void LevelStatus(bool value)
		{
			StartCoroutine(Level(value));
		}

		/// <summary>
		/// Waits one scaled second, then closes the play-time span and hides the HUD before
		/// branching.
		/// </summary>
		IEnumerator Level(bool value)
		{
			yield return new WaitForSeconds(1);

			levelEndTime = Time.realtimeSinceStartup;
			playedTime += (levelEndTime - levelStartTime);
			GameDetails.instance.totalPlayingTime += (levelEndTime - levelStartTime);
			// A revive plays on from here, so its time is counted from this end.
			levelStartTime = levelEndTime;

			string songName = BaseScript.instance.CurrentLevelInfo.MusicName;
			int songIndex = SoundManager.instance.GetMusicIndex(songName);

			gameMenuUI.currentLevelText.gameObject.SetActive(false);
			gameMenuUI.scoreText.gameObject.SetActive(false);
			gameMenuUI.stageIndicator.SetActive(false);

			// Completion path: logs song_end and song_result, advances the level, shows the level
			// panel with play sprites and banks the diamonds earned.
			if (value)
			{
				Dictionary<string, object> cParmam1 = new Dictionary<string, object>();
				cParmam1.Add("name", songName);
				cParmam1.Add("level", songIndex);
				cParmam1.Add("unlock", "Default:unlocked automatically");
				AnalyticService.Instance.LogEvent("song_end", cParmam1, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
				FirebaseManager.Instance.LogEvent("song_end", cParmam1);

				Dictionary<string, object> cParmam = new Dictionary<string, object>();
				cParmam.Add("name", songName);
				cParmam.Add("level", songIndex);
				cParmam.Add("unlock", "Default:unlocked automatically");
				cParmam.Add("score", GameDetails.instance.currentScore);
				cParmam.Add("currency", GameDetails.instance.currenDiamondEarned);
				cParmam.Add("progress", GameDetails.instance.totalStagesCompleted);

				// Reported play time excludes video time. For example, 300 seconds played with 40
				// seconds of video gives 260.
				int totalPlayTime = Mathf.FloorToInt(playedTime - videoWatchedTime);
				Debug.Log("playtime:" + totalPlayTime);

				cParmam.Add("playtime", totalPlayTime);
				AnalyticService.Instance.LogEvent("song_result", cParmam, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
				FirebaseManager.Instance.LogEvent("song_result", cParmam);

				string currLevelText = ConfigManager.instance.ConfigLocalization.GetTextByID(7);
				levelMenuUI.lvlInfoText.text = currLevelText + " " + (GameDetails.instance.playerLevel + 1);
				// The text shows the finished level before the increment. An index of 4 shows 5,
				// then becomes 5.
				GameDetails.instance.playerLevel++;
				GameDetails.instance.currentStage = 0;
				Dictionary<string, object> cParmam2 = new Dictionary<string, object>();
				cParmam2.Add("value", GameDetails.instance.playerLevel);
				AnalyticService.Instance.LogEvent("level_up", cParmam2, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
				FirebaseManager.Instance.LogEvent("level_up", cParmam2);

				// Wraps to the first level past the last one. With 20 levels, 20 becomes 0.
				GameDetails.instance.playerLevel =
					(GameDetails.instance.playerLevel < LevelScripts.instance.LevelList.LevelInfo.Count) ? GameDetails.instance.playerLevel : 0;
				levelMenuUI.playBtnGlowImg.sprite = levelMenuUI.playGlowSprite;
				levelMenuUI.playBtnImg.sprite = levelMenuUI.playSprite;
				levelMenuUI.levelPanel.SetActive(true);

				Dictionary<string, object> cParmam3 = new Dictionary<string, object>();
				cParmam3.Add("source", "GamePlay");
				cParmam3.Add("value", GameDetails.instance.currenDiamondEarned);

				AnalyticService.Instance.LogEvent("currency_income", cParmam3, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
				FirebaseManager.Instance.LogEvent("currency_income", cParmam3);

				GameDetails.instance.diamonds += GameDetails.instance.currenDiamondEarned;

				GameDetails.instance.songEnd++;

				GameDetails.instance.Save();
			}
			else
			{
				// Failure path: a revive is offered only when a reward video is available. The
				// countdown starts at 3 seconds and the skip button stays hidden until the skip
				// delay runs out.
				if (AdHelper.Instance.RewardVideoAvailable)
				{
					string currLevelText = ConfigManager.instance.ConfigLocalization.GetTextByID(7);
					reviveMenuUI.lvlInfoText.text = currLevelText + " " + (GameDetails.instance.playerLevel + 1).ToString();
					reviveMenuUI.lvlScoreText.text = string.Empty + GameDetails.instance.currentScore;

					reviveMenuUI.skipBtn.SetActive(false);
					currentSkipBtnTime = skipBtnTime;

					timerCount = 3f;
					startTimer = true;
					reviveMenuUI.continuePanel.SetActive(true);
				}
				else
				{
					// With no video available, the failure screen appears immediately and the
					// run's diamonds are banked.
					ShowInterstitial();
					LevelFailedUI();
					GameDetails.instance.diamonds += GameDetails.instance.currenDiamondEarned;
					GameDetails.instance.Save();
				}
			}

			// Runs on both paths and replaces the best score on ties too.
			if (GameDetails.instance.bestScore <= GameDetails.instance.currentScore)
			{
				GameDetails.instance.bestScore = GameDetails.instance.currentScore;
			}

			GameDetails.instance.Save();

			// Music stops on both paths. A revive restarts it through ReviveMusic.
			SoundManager.instance.StopMusic();
			levelMenuUI.lvlScoreText.text = string.Empty + GameDetails.instance.currentScore;
			string bestText = ConfigManager.instance.ConfigLocalization.GetTextByID(11);
			levelMenuUI.lvlBestText.text = bestText + ": " + GameDetails.instance.bestScore;
		}

		/// <summary>
		/// Reports song_fail using playedTime as it stands, then resets the stage. It switches the
		/// play button to retry sprites, hides the level info and clear texts, and shows the
		/// try-again text and level panel.
		/// </summary>
		public void LevelFailedUI()
		{
			string songName = BaseScript.instance.CurrentLevelInfo.MusicName;
			int songIndex = SoundManager.instance.GetMusicIndex(songName);

			Dictionary<string, object> cParmam = new Dictionary<string, object>();
			cParmam.Add("name", songName);
			cParmam.Add("level", songIndex);
			cParmam.Add("unlock", "Default:unlocked automatically");

			cParmam.Add("score", GameDetails.instance.currentScore);
			cParmam.Add("currency", GameDetails.instance.currenDiamondEarned);
			cParmam.Add("progress", GameDetails.instance.totalStagesCompleted);

			int totalPlayTime = Mathf.FloorToInt(playedTime);
			Debug.Log("playtime:" + totalPlayTime);

			cParmam.Add("playtime", totalPlayTime);
			cParmam.Add("obtsacle", obstacleOfFailure);
			cParmam.Add("challenge", "obstacle");

			AnalyticService.Instance.LogEvent("song_fail", cParmam, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
			FirebaseManager.Instance.LogEvent("song_fail", cParmam);

			GameDetails.instance.currentStage = 0;
			levelMenuUI.playBtnGlowImg.sprite = levelMenuUI.retryGlowSprite;
			levelMenuUI.playBtnImg.sprite = levelMenuUI.retrySprite;
			levelMenuUI.lvlInfoText.gameObject.SetActive(false);
			levelMenuUI.clearText.gameObject.SetActive(false);
			levelMenuUI.tryAgainText.gameObject.SetActive(true);
			levelMenuUI.levelPanel.SetActive(true);

		}

		/// <summary>
		/// For each key, a positive integer replaces the matching ConfigScript delay. An empty,
		/// non-integer, zero or negative value keeps the current one.
		/// </summary>
		private void SetInterstitialConfig()
		{
			int value1 = 0;
			if (int.TryParse(FirebaseManager.instance.GetStringValueRemoteConfig("FIRST_INTERSTITIAL_DELAY"), out value1))
			{
				value1 = int.Parse(FirebaseManager.instance.GetStringValueRemoteConfig("FIRST_INTERSTITIAL_DELAY"));
			}
			if (value1 > 0)
			{
				ConfigScript.FIRST_INTERSTITIAL_DELAY = value1;
			}

			int value2 = 0;
			if (int.TryParse(FirebaseManager.instance.GetStringValueRemoteConfig("BWT_INTERSTITIAL_DELAY"), out value2))
			{
				value2 = int.Parse(FirebaseManager.instance.GetStringValueRemoteConfig("BWT_INTERSTITIAL_DELAY"));
			}
			if (value2 > 0)
			{
				ConfigScript.BWT_INTERSTITIAL_DELAY = value2;
			}

			int value3 = 0;
			if (int.TryParse(FirebaseManager.instance.GetStringValueRemoteConfig("MAXGAMES_INTERSTITIAL_DELAY"), out value3))
			{
				value3 = int.Parse(FirebaseManager.instance.GetStringValueRemoteConfig("MAXGAMES_INTERSTITIAL_DELAY"));
			}
			if (value3 > 0)
			{
				ConfigScript.MAXGAMES_INTERSTITIAL_DELAY = value3;
			}

			int value4 = 0;
			if (int.TryParse(FirebaseManager.instance.GetStringValueRemoteConfig("REWARD_INTERSTITIAL_DELAY"), out value4))
			{
				value4 = int.Parse(FirebaseManager.instance.GetStringValueRemoteConfig("REWARD_INTERSTITIAL_DELAY"));
			}
			if (value4 > 0)
			{
				ConfigScript.REWARD_INTERSTITIAL_DELAY = value4;
			}
		}

		/// <summary>
		/// Shows an interstitial only when ads are on and FIRST_INTERSTITIAL_DELAY has passed since
		/// firstVideoAdsDelay. BWT_INTERSTITIAL_DELAY must also have passed since the last
		/// interstitial, and gamesPlayed must have reached MAXGAMES_INTERSTITIAL_DELAY.
		/// </summary>
		private void ShowInterstitial()
		{
			if (GameDetails.instance.canShowAds)
			{
				// Seconds still to wait. With a delay of 60, a last interstitial at 100 and a time
				// of 130, 30 remain, so nothing is shown.
				float btwDelay = ConfigScript.BWT_INTERSTITIAL_DELAY - (Time.realtimeSinceStartup - GameDetails.instance.btwVideoAdsDelay);
				float btwRewardDelay = ConfigScript.REWARD_INTERSTITIAL_DELAY - (Time.realtimeSinceStartup - GameDetails.instance.btwRewardAdsDelay);

				float firstTimeDelay = ConfigScript.FIRST_INTERSTITIAL_DELAY - (Time.realtimeSinceStartup - GameDetails.instance.firstVideoAdsDelay);
				if (firstTimeDelay <= 0)
				{
					Development.Log("Ads - Delay Between Intersitial " + btwDelay + "s more");
					if (btwDelay <= 0 && GameDetails.instance.gamesPlayed >= ConfigScript.MAXGAMES_INTERSTITIAL_DELAY)
					{
						// With no reward ad since the last interstitial, it shows now and resets
						// the game count and timer.
						if (!GameDetails.instance.rewardAdsShown)
						{
							GameDetails.instance.gamesPlayed = 0;
							GameDetails.instance.btwVideoAdsDelay = Time.realtimeSinceStartup;
							AdHelper.Instance.ShowInterstitial(null);
						}
						else if (GameDetails.instance.rewardAdsShown)
						{
							// After a reward ad, REWARD_INTERSTITIAL_DELAY must also have passed.
							// Showing then clears rewardAdsShown and resets both timers.
							Development.Log("Ads - Delay Between Video And Intersitial " + btwRewardDelay + "s more");
							if (btwRewardDelay <= 0)
							{
								GameDetails.instance.gamesPlayed = 0;
								GameDetails.instance.btwVideoAdsDelay = Time.realtimeSinceStartup;
								GameDetails.instance.btwRewardAdsDelay = Time.realtimeSinceStartup;
								GameDetails.instance.rewardAdsShown = false;
								AdHelper.Instance.ShowInterstitial(null);
							}
						}
					}
				}
			}
			else
			{
				Debug.Log("Player has bought Remove Ads");
			}
		}

		/// <summary>
		/// An empty remote value falls back to ConfigScript.FONT_STYLE. HELIOS, in any case, uses
		/// helios.primary for both roles. STELLAR uses stellar's pair. Any other non-empty name
		/// assigns neither field.
		/// </summary>
		private void SetFontStyle()
		{
			string fontStyle = FirebaseManager.instance.GetStringValueRemoteConfig("FONT_STYLE");
			if (fontStyle.Length <= 0)
			{
				fontStyle = ConfigScript.FONT_STYLE;
			}
			if (fontStyle.Length > 0)
			{
				if (fontStyle.ToUpper() == "HELIOS")
				{
					primaryFont = secondayFont = helios.primary;
				}
				else if (fontStyle.ToUpper() == "STELLAR")
				{
					primaryFont = stellar.primary;
					secondayFont = stellar.secondary;
				}
			}
			else
			{
				primaryFont = secondayFont = helios.primary;
			}

			// Primary font for headings and scores, secondary for the diamond count and smaller
			// labels.
			gameMenuUI.currentLevelText.font = primaryFont;
			gameMenuUI.scoreText.font = primaryFont;
			gameMenuUI.infotext.font = primaryFont;
			levelMenuUI.lvlInfoText.font = primaryFont;
			levelMenuUI.lvlScoreText.font = primaryFont;
			levelMenuUI.tryAgainText.font = primaryFont;
			reviveMenuUI.lvlInfoText.font = primaryFont;
			reviveMenuUI.lvlScoreText.font = primaryFont;
			quitMenuUI.quitTitleText.font = primaryFont;
			quitMenuUI.continueText.font = primaryFont;

			gameMenuUI.diamondText.font = secondayFont;
			mainMenuUI.noadsText.font = secondayFont;
			mainMenuUI.gdprText.font = secondayFont;
			mainMenuUI.comingSoonText.font = secondayFont;
			levelMenuUI.clearText.font = secondayFont;
			levelMenuUI.lvlBestText.font = secondayFont;
			reviveMenuUI.skipBtnText.font = secondayFont;
			quitMenuUI.quitText.font = secondayFont;
		}
		/// <summary>
		/// A primary and secondary font chosen together by SetFontStyle.
		/// </summary>
		[Serializable]
		public class FontType
		{
			public Font primary;
			public Font secondary;
		}
		/// <summary>
		/// Main menu references: the toggle crosses, panels, animator and remove-ads button.
		/// </summary>
		[Serializable]
		public class MainMenu
		{
			public Text noadsText;
			public Text gdprText;
			public Text comingSoonText;

			public Animator mainMenuAnim;
			public GameObject soundCross;
			public GameObject vibrationCross;

			public GameObject menuPanel;
			public GameObject shopPanel;

			public GameObject noAdsBtn;
		}
		/// <summary>
		/// In-game HUD references, including the prefab that SetLevelSlider clones for stage icons.
		/// </summary>
		[Serializable]
		public class GameMenu
		{
			public Text infotext;
			public Text currentLevelText;
			public Text scoreText;
			public Text diamondText;
			public GameObject stageIndicator;
			public GameObject stageIconPrefab;
			public GameObject gamePanel;
		}
		/// <summary>
		/// Level-end panel references, with the sprite pairs that switch the button between play
		/// and retry.
		/// </summary>
		[Serializable]
		public class LevelMenu
		{
			public Text lvlScoreText;
			public Text lvlBestText;
			public Text lvlInfoText;
			public Text clearText;
			public Text tryAgainText;
			public GameObject levelPanel;

			public Image playBtnGlowImg;
			public Image playBtnImg;
			public Sprite playSprite;
			public Sprite playGlowSprite;
			public Sprite retrySprite;
			public Sprite retryGlowSprite;
		}
		/// <summary>
		/// Revive panel references. The skip button is hidden until the skip delay passes.
		/// </summary>
		[Serializable]
		public class ReviveMenu
		{
			public Text lvlScoreText;
			public Text lvlInfoText;
			public Text skipBtnText;
			public GameObject skipBtn;
			public GameObject continuePanel;
		}
		/// <summary>
		/// Quit confirmation panel opened by Escape in Update.
		/// </summary>
		[Serializable]
		public class QuitMenu
		{
			public Text quitTitleText;
			public Text continueText;
			public Text quitText;
			public GameObject quitPanel;
		}
	}
}

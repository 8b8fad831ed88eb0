/*
 * Drives the in-mission HUD. It shows the mission screen until the player continues, then runs the
 * countdown text and the shrinking timer bar, and tracks collected cash and the health bar. It
 * also handles the pause, menu, next and retry buttons. A mission ends through gameOver (reached
 * by PlayerScript.OnGameOver, a fatal hit or the timer running out) or through lvlComplete. Both
 * ask an ad component to show an ad and open the result panel when the ad closes, or at once when
 * no ad is loaded. Static state in Constants and PreferenceManager carries the result out of the
 * scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class HudScript : MonoBehaviour
{
    /// <summary>
    /// Set once the mission screen is dismissed, so resuming from pause while the mission screen is
    /// still up does not bring the HUD items back.
    /// </summary>
    private bool missionStarted;

    public static event Action OnRefillBtnPressed;

    public AudioSource FollowMe;
    public GameObject cameraEffect;
    public tk2dCamera hudCamera;
    public tk2dClippedSprite TimerSprite;
    public TextMesh timerText;

    public AudioSource playerWin;
    public AudioSource playerLoose;
    public AudioSource BGMusic;

    public GameObject KickButton;
    public tk2dUIProgressBar healthBar;

    public GameObject timepanel;
    public GameObject player;
    
    public TextMesh txtCash;
    public TextMesh txtCoin;
    public TextMesh txtLvl;
    public TextMesh txtEnemyCount;
    public TextMesh txtEscapeCount;
    public TextMesh missionDetail;
    public TextMesh missionDetail1;

    public GameObject HealthBar;
    public GameObject PowerBar;

    public tk2dSprite hBarSprite;
  
    public GameObject levelFailComplete;

    public GameObject hudItems;
    public GameObject gameItems;
    public GameObject pausePanel;
    private float currentPower;
    public AudioSource plusBtnSound;
    public EnemySpawnManager spawnManager;
    private int collectedCash;

    public AnimateTweenUsingPositionArray RateUs;
    public AnimateTweenUsingPositionArray LevelUp;
    public AnimateTweenUsingPositionArray MissionScreen;
    public TextMesh levelUpScreenVal;
    public AudioSource levelUpSound;
    private bool levelOver;

    void Awake()
    {
        // Both ad components are handed getCurrentLevel as a callback, so they read the selected
        // level through this object rather than keeping their own copy.
        GetComponent<TapdaqCaller>().CurrentLevel += getCurrentLevel;
        GetComponent<ShowTapdaq>().CurrentLevel += getCurrentLevel;
    }

    public int getCurrentLevel()
    {
        return Constants.Selected_Level;
    }

    public GameObject fireButtons;

    public void setLevelOver() {
        levelOver = true;
    }

    public bool getLevelOver()
    {
        return levelOver;
    }

    private void OnEnable()
    {
        // Survival runs have no countdown, so the time panel is hidden here, and
        // onMissionContinuePressed never starts the timer routines in that mode.
        if (Constants.SelectedGameMode == Constants.GAME_MODE.SURVIVAL)
        {
            timepanel.SetActive(false);
        }
        if (Constants.SelectedGameMode == Constants.GAME_MODE.RIOT)
        {
            KickButton.SetActive(true);

        }
        // This subscription is removed in OnDisable, so the static event does not keep calling a
        // disabled HUD.
        PlayerScript.OnGameOver += gameOver;
        AdManager.LoadMopub();
        Constants.cashcollected = 0;
        Constants.lastSurvKilled = 0;
        // isGameOver starts true for each run. A win sets it false in showLvlCompleteAfterDelay,
        // so the timer's end check calls gameOver only while no win has been recorded.
        Constants.isGameOver = true;
    }

    private void OnDisable() {
        PlayerScript.OnGameOver -= gameOver;
    }

    void Start()
    {
        // Shows the starting cash total, then hides the HUD items and moves the mission screen to
        // position 0 so the run waits for onMissionContinuePressed.
        UpdateCash();
        hudItems.SetActive(false);
        MissionScreen.MoveToPostion(0, false, 0);
    }

    public int timeToComplete = 60;

    public void onCashPicked(int val)
    {
        // Cash is kept twice: collectedCash is what this HUD saves on completion, while
        // Constants.cashcollected is the shared counter that OnEnable resets.
        collectedCash += val;
        Constants.cashcollected += val;
        UpdateCash();
    }

    public void onHealthPicked(int val) {
        HealthController hc = GameObject.FindGameObjectWithTag(Constants.TANK3D_TAG_PLAYER).GetComponent<HealthController>();
        // No health is added at zero health or when health is full, and a pickup raises health
        // up to TotalHealth at most.
        if (hc.health != 0 && hc.health < hc.TotalHealth)
        {
            hc.health = Mathf.Min(hc.health + val, hc.TotalHealth);
        }
        updateHealthBar(hc.health / hc.TotalHealth);
    }

    private int TimeToComplete_Timer;
    private float rate;

    public void onTimePicked(int val) {
        TimeToComplete_Timer += val;
        // The bar rate is rebuilt as what is left of the bar over the seconds left, so the bar and
        // the timer end together.
        rate = timerBarWidth / TimeToComplete_Timer;
    }
	
    /// <summary>
    /// The health bar is updated on every hit. At zero or less, the run ends, and in survival mode
    /// the kill count is saved as the last result and raises the best result if larger, for example
    /// last 12 against a best of 10 stores 12.
    /// </summary>
    public void onPlayerHit(float health, float MaxHealth) {
        updateHealthBar(health / MaxHealth);
        if (health <= 0) {
            gameOver();
            if (Constants.SelectedGameMode == Constants.GAME_MODE.SURVIVAL)
            {
                PreferenceManager.setSurvLast(Constants.lastSurvKilled);
                if (PreferenceManager.getSurvLast() > PreferenceManager.getSurvivalMax())
                {
                    PreferenceManager.setSurvivalMax(PreferenceManager.getSurvLast());
                }
            }
        }
    }

	private IEnumerator startTimer()
    {
        // The countdown uses its own copy of the time limit so time pickups can extend it without
        // changing timeToComplete.
        TimeToComplete_Timer = timeToComplete;
        // The loop runs while the value is still at least zero, so a 60-second limit shows 01:00
        // down to 00:00, one tick per second. For example, 75 is shown as 01:15.
        while (TimeToComplete_Timer >= 0) {
            int mins = TimeToComplete_Timer / 60;
            int secs = TimeToComplete_Timer % 60;
            timerText.text = mins.ToString("00") + ":" + secs.ToString("00");
            TimeToComplete_Timer --;
            yield return new WaitForSeconds(1);
        }

        // Reached only when the countdown expires on its own; gameOver stops this coroutine by
        // name.
        if (Constants.isGameOver)
        {
            gameOver();
        }
    }
    private float timerBarWidth;

    // Only does this if not survival mode.
    IEnumerator TimerProgress()
    {
        // The bar goes from 1 to 0 at 1/timeToComplete per second, for example 1/60 so it empties
        // in 60 seconds. It uses Time.deltaTime, so it follows the time scale, while the text
        // timer steps with WaitForSeconds.
        rate = 1f / timeToComplete;
        timerBarWidth = 1;
        
            while (timerBarWidth > 0)
            {
                // ClipRect takes the width as a fraction of the sprite, so a width of 0.5 shows
                // the left half of the timer sprite.
                timerBarWidth -= Time.deltaTime * rate;
                TimerSprite.ClipRect = new Rect(0, 0, timerBarWidth, 1);
                yield return null;
            }
        
    }

    public void updateHUD()
    {
    }

    public void OnPausePressed()
    {
        hudItems.SetActive(false);
        pausePanel.SetActive(true);
        Methods.pauseGame();

    }

    /// <summary>
    /// Counterpart of OnPausePressed; HUD items come back only after the mission has started.
    /// </summary>
    public void OnResumePressed() {
        if (missionStarted)
        {
            hudItems.SetActive(true);
        }
        pausePanel.SetActive(false);
        Methods.resumeGame();
    }

    /// <summary>
    /// Resets the selected mode to ESCAPE and resumes before leaving, so the menu does not open in
    /// a paused state.
    /// </summary>
    public void OnMenuPressed() {
        Constants.SelectedGameMode = Constants.GAME_MODE.ESCAPE;
        Methods.resumeGame();
        AdManager.ShowMopub();
        StartCoroutine("onMenuPressedRoutine");
    }

    IEnumerator onMenuPressedRoutine() {
        // With an interstitial ready, the scene change waits one second so the ad can appear;
        // otherwise it waits one physics step.
        if (MoPubManager.INTERSTITIAL_AD_STATE == MoPubManager.INTERSTITIAL_STATES.READY)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForFixedUpdate();
        }
        // A retry with the promotion tank is consumed here: the flag is cleared and
        // hasPlayedWithPromo is set before the menu loads.
        if (Constants.retryWithPromoTank)
        {
            Constants.retryWithPromoTank = false;
            Constants.hasPlayedWithPromo = true;
            Application.LoadLevel("Menu");
            yield break;
        }
        Application.LoadLevel("Menu");
    }

    public void onNextPressed() {

        StartCoroutine("onNextPressedRoutine");
    }

    IEnumerator onNextPressedRoutine() {
        if (MoPubManager.INTERSTITIAL_AD_STATE == MoPubManager.INTERSTITIAL_STATES.READY)
        {
            AdManager.ShowMopub();
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForFixedUpdate();
        }
        // Marks that the player chose to continue and then leaves through OnMenuPressed, which
        // loads the menu.
        Methods.resumeGame();
        Constants.OnNextPressed = true;
        GAManager.Instance.LogDesignEvent("MissionComplete:Continue");
        OnMenuPressed();
    }

    private void UpdateCash()
    {
        Methods.UpdateText(txtCash, collectedCash.ToString());
    }

    public void updateHealthBar(float hp)
    {
        // The bar value is inverted, so 25% health sets it to 0.75; the bar grows as health is
        // lost.
        healthBar.Value = 1f - hp;
    }

    public void gameOver()
    {
        playerLoose.Play();
        // A loss ends the mission timer, so its zero check cannot run gameOver a second time.
        StopCoroutine("startTimer");
        // The handler is removed before it is added, so it is subscribed once and each ad close
        // shows the fail screen once, even after a second game over in the same scene.
        GetComponent<ShowTapdaq>().onAdClose -= showGameoverScreen;
        GetComponent<ShowTapdaq>().onAdClose +=  showGameoverScreen;
        GetComponent<ShowTapdaq>().ShowTapDaqAd();
        if (!GetComponent<ShowTapdaq>().tapdaqManager.PH2_Ad.isloaded)
        {
            StartCoroutine(showGameoverAfterDelay());
        }
        // Player movement and the weapon's physics are frozen one second later, after the loss
        // sound starts.
        Invoke("playermovementdisabled", 1f);
    }

    private void showGameoverScreen()
    {
        StartCoroutine(showGameoverAfterDelay());
    }

    IEnumerator showGameoverAfterDelay() { 
        // Every enemy is told to stop attacking and return to its default place, so nothing keeps
        // fighting behind the result panel.
        GameObject[] Enemies = GameObject.FindGameObjectsWithTag(Constants.TANK3D_TAG_ENEMY);
        foreach (GameObject Enemy in Enemies)
        {
            Enemy.GetComponent<AIController>().hudOverride = true;
            Enemy.GetComponent<AIController>().MoveToDefaultLocation();
            Enemy.GetComponent<AIController>().OnAttackEnd();
        }
        setLevelOver();
        Constants.isGameOver = true;
        hudItems.SetActive(false);
        if (cameraEffect != null)
        {
            // The camera effect plays in slow motion. WaitForSeconds counts scaled time, so the
            // 4-second wait passes slowly until resetTimeScale, run when the move tween completes,
            // restores normal speed.
            Time.timeScale = 0.1f;
            cameraEffect.SetActive(true);
            LeanTween.moveLocalY(cameraEffect, 10f, 0.5f).onComplete += resetTimeScale;
            LeanTween.rotateY(cameraEffect, -500f, .5f);
            yield return new WaitForSeconds(4f);
        }
        else
        {
            yield return new WaitForSeconds(2f);
        }
        levelFailComplete.SetActive(true);
        // Two design events record the failure: one with the full screen path and one with only
        // the mode and level.
        GAManager.Instance.LogDesignEvent("SplashStart:MainMenuScreen:PlayButtonMainMenu:ModeScreen:" + Constants.Return_Game_Mode() + "Mission" + Constants.Selected_Level + ":Fail");
        GAManager.Instance.LogDesignEvent(Constants.Return_Game_Mode() + "Mission" + Constants.Selected_Level + ":Fail");
    }

    void onRetryPressed() {
        Methods.resumeGame();
        StartCoroutine("onRetryPressedRoutine");
    }

    IEnumerator onRetryPressedRoutine()
    {
        if (MoPubManager.INTERSTITIAL_AD_STATE == MoPubManager.INTERSTITIAL_STATES.READY)
        {
            AdManager.ShowMopub();
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForFixedUpdate();
        }
        // Retry follows the same ad wait as the menu path. A promotion-tank retry goes back to the
        // menu; otherwise a retry costs energy, and without enough energy the menu loads instead
        // of the game scene.
        if (Constants.retryWithPromoTank)
        {
            Constants.retryWithPromoTank = false;
            Constants.hasPlayedWithPromo = true;
            Application.LoadLevel("Menu");
            yield break;
        }
        if (EnergyManager.HasEnoughEnergyToPlay())
        {
            EnergyManager.UseEnergy();
            Application.LoadLevel("office environment");
        }
        else
        {
            Application.LoadLevel("Menu");
        }
    }

    public void setMissionDetailText(string txt) {

         Methods.UpdateText(missionDetail, txt);
        // The second line always shows the selected level number after a fixed prefix, whatever
        // text the first line receives.
        Methods.UpdateText(missionDetail1, "Night  " +Constants.Selected_Level);
    }

    public void onMissionContinuePressed() {
        // On escape levels with the wife character present, the follow-me voice plays two seconds
        // after the mission starts.
        if (spawnManager.wife != null && spawnManager.def.isEscapeLevel)
        {
           
            Invoke("playfollowme", 2);
        }
        missionStarted = true;
        MissionScreen.MoveToPostion(1, false, 0);
        hudItems.SetActive(true);
        spawnManager.EnableEnemies();
        spawnManager.survival_mode_started = true;
        // Both timer routines start together. startTimer is started by name so gameOver can stop
        // it with StopCoroutine.
        if (Constants.SelectedGameMode != Constants.GAME_MODE.SURVIVAL)
        {
            StartCoroutine(TimerProgress());
            StartCoroutine("startTimer");
        }
    }


    public void playfollowme()
    {
        Methods.playSound(FollowMe);
    }
    public void playermovementdisabled()
    {
        player.GetComponent<CharacterController>().enabled = false;
        player.GetComponent<AttackAnimationEventReciever>().weapon.GetComponent<Rigidbody>().isKinematic = true;
    }

    public void lvlComplete(bool isescapelevel) {

        playerWin.Play();
        Invoke("playermovementdisabled", 1f);
        // Stored cash is read first, then this run's cash plus the value of every CashBonus object
        // still in the scene is added to it.
        int collected = PreferenceManager.getPlayerCash();
        GameObject[] bonuses = GameObject.FindGameObjectsWithTag("CashBonus");
        foreach (GameObject bonus in bonuses)
        {
            collectedCash += bonus.GetComponent<Bonus>().value;

        }
        PreferenceManager.setPlayerCash(collected + collectedCash);
        // XP gain is a tenth of the run's cash, with integer division, so 95 cash gives 9 XP.
        PreferenceManager.setXP(PreferenceManager.getXP() + collectedCash / 10);

        GAManager.Instance.LogDesignEvent("SplashStart:MainMenuScreen:PlayButtonMainMenu:ModeScreen:" + Constants.Return_Game_Mode() + "Mission" + Constants.Selected_Level + ":Success");
        GAManager.Instance.LogDesignEvent(Constants.Return_Game_Mode() + "Mission" + Constants.Selected_Level + ":Success");

        // Progress moves only when the finished level is the current frontier: stored 4 with
        // selected 4 becomes 5, while replaying level 2 leaves it at 4.
        if (Constants.SelectedGameMode == Constants.GAME_MODE.ESCAPE)
        {
            if (PreferenceManager.getEscapeLevel() == Constants.Selected_Level)
                PreferenceManager.setEscapeLevel(PreferenceManager.getEscapeLevel() + 1);
        }
        else if (Constants.SelectedGameMode == Constants.GAME_MODE.RIOT)
        {
            if (PreferenceManager.getRiotLevel() == Constants.Selected_Level)
                PreferenceManager.setRiotLevel(PreferenceManager.getRiotLevel() + 1);
        }

        // Stored so the ad-close handler, which takes no arguments, can pass the same escape flag
        // to the result routine.
        Is_Escapelevel = isescapelevel;
        GetComponent<ShowTapdaq>().onAdClose -= ShowLevelCompleteFailScreen;
        GetComponent<ShowTapdaq>().onAdClose +=  ShowLevelCompleteFailScreen;
        GetComponent<ShowTapdaq>().ShowTapDaqAd(); 
        if (!GetComponent<ShowTapdaq>().tapdaqManager.PH2_Ad.isloaded)
        {
            StartCoroutine(showLvlCompleteAfterDelay(isescapelevel));
        }
    }

    private bool Is_Escapelevel;

    public void ShowLevelCompleteFailScreen() {
        StartCoroutine(showLvlCompleteAfterDelay(Is_Escapelevel));
    }

    IEnumerator showLvlCompleteAfterDelay(bool isescapelevel) {
        setLevelOver();
        Constants.isGameOver = false;
        hudItems.SetActive(false);
        // Escape levels skip the camera spin and wait 2 seconds instead.
        if (cameraEffect != null && !isescapelevel)
        {
            Time.timeScale = 0.1f;
            cameraEffect.SetActive(true);
            LeanTween.rotateY(cameraEffect, -200f, 1f).onComplete += resetTimeScale;
            yield return new WaitForSeconds(4f);
        }
        else {
            yield return new WaitForSeconds(2f);
        }
        // Constants.level holds the last level already announced, so the level-up screen appears
        // once for each rise in the stored XP level.
        if (Constants.level < PreferenceManager.getXP_LEVEL())
        {
            ShowLevelUpScreen(PreferenceManager.getXP_LEVEL());
            Constants.level = PreferenceManager.getXP_LEVEL();
        }
        levelFailComplete.SetActive(true);
    }

    void resetTimeScale()
    {
        Time.timeScale = 1f;
    }

    public void onBackPause()
    {
        Methods.pauseGame();
        hudItems.SetActive(false);
        pausePanel.SetActive(true);
        fireButtons.SetActive(false);
    }

    void OnLevelUpContinuePressed()
    {
        // The rating prompt follows the level-up panel only at XP levels 2 and 5, and only while
        // the player has not already answered it.
        LevelUp.MoveToPostion(1, false, 0, () =>
		{
			if (!PreferenceManager.HasRatedUs)
			{
				if (PreferenceManager.getXP_LEVEL() == 2 || PreferenceManager.getXP_LEVEL() == 5)
				{
					RateUs.MoveToPostion(0, false, 0);
				}
			}

		});
    }

    void ShowLevelUpScreen(int level)
    {
        levelUpScreenVal.text = level.ToString();
        LevelUp.MoveToPostion(0, false, 0);
        // Reaching a new level refills energy as well as showing the new number.
        EnergyManager.FillEnergy();
        Methods.playSound(levelUpSound);

    }

    void RateUsYES()
    {
        PreferenceManager.HasRatedUs = true;
        Application.OpenURL(Constants.BITLY_GOOGLE_PLAY_LINK);
    }

    void RateUsNO()
    {
        // Declining counts as answered, so the prompt is not offered again. RateUsLATER leaves the
        // flag unset, so the prompt can return at the next eligible level.
        PreferenceManager.HasRatedUs = true;
        RateUs.MoveToPostion(1, false, 0);
    }

    void RateUsLATER()
    {
        RateUs.MoveToPostion(1, false, 0);
    }
}

/*
 * Drives the HUD and its helper scripts through play in the engine and checks screens, timer text,
 * saved preferences and loaded scenes. The constructor clears the scene, saved values and clock,
 * and resets the static mode, level and ad state; tests that need a second scene call Engine.Reset
 * again partway through. Play builds a scene, lets the mission screen show, presses continue and
 * runs briefly; Press delivers a handler name to the HUD object; Shown compares a screen with its
 * shown position. Time moves only through Engine.Run, in frames of 0.02 s.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so these run one at a time in this one class.
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test; clearing
    /// PlayerPrefs puts energy back to 5 and the unlocked levels back to 1.
    /// </summary>
    public JobTests()
    {
        Engine.Reset();
        Constants.SelectedGameMode = Constants.GAME_MODE.ESCAPE;
        Constants.level = 1;
        MoPubManager.INTERSTITIAL_AD_STATE = MoPubManager.INTERSTITIAL_STATES.NOT_READY;
    }

    /// <summary>
    /// The first run lets the mission screen finish showing before the press; the later 0.1 s runs
    /// the first frames of play.
    /// </summary>
    static HudScript Play(Constants.GAME_MODE mode = Constants.GAME_MODE.ESCAPE)
    {
        Constants.SelectedGameMode = mode;
        HudScript hud = Scene.Build();
        Engine.Run(0.5f);
        Press(hud, "onMissionContinuePressed");
        Engine.Run(0.1f);
        return hud;
    }

    static void Press(HudScript hud, string button, object value = null) => hud.gameObject.SendMessage(button, value);

    /// <summary>
    /// Exact equality works because the tween's last step assigns the target position itself.
    /// </summary>
    static bool Shown(AnimateTweenUsingPositionArray screen) => screen.transform.localPosition.Equals(screen.positions[0]);

    /// <summary>
    /// The prefab is tagged Effect and kept inactive, so a tag search can find only the active copy
    /// made at a door.
    /// </summary>
    static GameObject Explosion()
    {
        GameObject explosion = new GameObject("Explosion");
        explosion.AddComponent<AudioSource>();
        explosion.AddComponent<CapsuleCollider>();
        explosion.AddComponent<ExplosionScript>().DoorExplosion = new GameObject("DoorExplosion") { tag = "Effect" };
        explosion.GetComponent<ExplosionScript>().DoorExplosion.SetActive(false);
        return explosion;
    }

    [Fact]
    public void CinematicEnemyAttacksEveryHalfSecond()
    {
        GameObject enemy = new GameObject("Enemy");
        Animator animator = enemy.AddComponent<Animator>();
        enemy.AddComponent<EnemyCinematicBehaviour>().anim = animator;
        Engine.Run(0.02f);
        Assert.Equal(1, animator.triggers["TriggerAttack2"]);
        // After one frame there is one attack; by 1.12 s, attacks every half second have added two
        // more, near 0.5 s and 1.0 s.
        Engine.Run(1.1f);
        Assert.Equal(3, animator.triggers["TriggerAttack2"]);
    }

    [Fact]
    public void ExplosionPlaysItsSoundThenTurnsItsColliderOff()
    {
        GameObject explosion = Explosion();
        // By 0.04 s the sound has started and the collider is still on; 0.1 s later the collider
        // must be off.
        Engine.Run(0.04f);
        Assert.True(explosion.GetComponent<AudioSource>().isPlaying);
        Assert.True(explosion.GetComponent<CapsuleCollider>().enabled);
        Engine.Run(0.1f);
        Assert.False(explosion.GetComponent<CapsuleCollider>().enabled);
    }

    [Fact]
    public void ExplosionHurtsEnemiesAndBreaksBlockedDoors()
    {
        GameObject explosion = Explosion();
        GameObject enemy = new GameObject("Enemy") { tag = Constants.TANK3D_TAG_ENEMY };
        GameObject door = new GameObject("Door") { tag = "BlockedDoor" };
        door.transform.position = new Vector3(2, 1, 3);
        // This first hit meets an enemy with no HealthController yet and must neither throw nor
        // count, so the 50 of 100 left come from the second hit alone.
        explosion.SendMessage("OnCollisionEnter", new Collision(enemy));
        enemy.AddComponent<HealthController>();
        explosion.SendMessage("OnCollisionEnter", new Collision(enemy));
        explosion.SendMessage("OnCollisionEnter", new Collision(door));
        Assert.Equal(50, enemy.GetComponent<HealthController>().health);
        Assert.False(door.activeSelf);
        GameObject effect = GameObject.FindGameObjectWithTag("Effect");
        Assert.Equal("DoorExplosion(Clone)", effect.name);
        Assert.Equal(new Vector3(2, 1.5f, 3), effect.transform.position);
    }

    [Fact]
    public void FadingTextFadesThenLeavesTheScene()
    {
        GameObject text = new GameObject("Text") { tag = "Fading" };
        TextMesh mesh = text.AddComponent<TextMesh>();
        text.AddComponent<FadeOutAndDestroy>().intensity = 2;
        Engine.Run(0.2f);
        // The numbers fit alpha falling by the intensity each second: 1 − 2 × 0.2 = 0.6 after 0.2
        // s, reaching 0 by 0.5 s; three decimal places absorb the float drift of summed frame
        // times.
        Assert.Equal(0.6f, mesh.color.a, 3);
        Engine.Run(0.4f);
        Assert.Equal(0, mesh.color.a);
        // The destroyed object has left the scene's object list, so the tag search no longer finds
        // it.
        Assert.Null(GameObject.FindGameObjectWithTag("Fading"));
    }

    [Fact]
    public void HudSetUpFollowsTheMode()
    {
        Constants.SelectedGameMode = Constants.GAME_MODE.SURVIVAL;
        HudScript hud = Scene.Build();
        Assert.False(hud.timepanel.activeSelf);
        Assert.False(hud.KickButton.activeSelf);
        Engine.Reset();
        Constants.SelectedGameMode = Constants.GAME_MODE.RIOT;
        hud = Scene.Build();
        Assert.True(hud.timepanel.activeSelf);
        Assert.True(hud.KickButton.activeSelf);
        Engine.Run(0.5f);
        Assert.Equal("0", hud.txtCash.text);
        Assert.False(hud.hudItems.activeSelf);
        Assert.True(Shown(hud.MissionScreen));
    }

    [Fact]
    public void MissionContinueStartsThePlay()
    {
        HudScript hud = Scene.Build();
        hud.setMissionDetailText("Find the exit");
        Assert.Equal("Find the exit", hud.missionDetail.text);
        Assert.Equal("Night  1", hud.missionDetail1.text);
        Engine.Run(0.5f);
        Press(hud, "onMissionContinuePressed");
        Engine.Run(1.9f);
        Assert.False(Shown(hud.MissionScreen));
        Assert.True(hud.hudItems.activeSelf);
        Assert.True(hud.spawnManager.enemies[0].activeSelf);
        // The default 60 s timer reads 00:59 by 1.9 s after the press, and the follow sound starts
        // between 1.9 s and 2.1 s.
        Assert.Equal("00:59", hud.timerText.text);
        Assert.False(hud.FollowMe.isPlaying);
        Engine.Run(0.2f);
        Assert.True(hud.FollowMe.isPlaying);
        Engine.Reset();
        // Survival has no countdown, so the timer text is never written.
        Assert.Null(Play(Constants.GAME_MODE.SURVIVAL).timerText.text);
    }

    [Fact]
    public void TimerCountsDownToAGameOverUnlessWon()
    {
        HudScript hud = Scene.Build();
        hud.timeToComplete = 75;
        Press(hud, "onMissionContinuePressed");
        // The timer text is written at the press itself, with no frame run.
        Assert.Equal("01:15", hud.timerText.text);
        Engine.Run(1.5f);
        Assert.Equal("01:14", hud.timerText.text);
        // The width fits the share of time left: 73.5 of 75 s is 0.98.
        Assert.InRange(hud.TimerSprite.ClipRect.width, 0.97f, 0.99f);
        Engine.Run(74);
        Assert.False(hud.playerLoose.isPlaying);
        Engine.Run(1);
        // The loss comes between 75.5 s and 76.5 s after the press, once the 75 s have run out.
        Assert.True(hud.playerLoose.isPlaying);
        Engine.Reset();
        hud = Scene.Build();
        hud.timeToComplete = 1;
        Press(hud, "onMissionContinuePressed");
        // Winning at once keeps the 1 s countdown from ending in a loss.
        hud.lvlComplete(true);
        Engine.Run(3);
        Assert.False(hud.playerLoose.isPlaying);
    }

    [Fact]
    public void PickupsAddCashHealthAndTime()
    {
        HudScript hud = Play();
        Press(hud, "onCashPicked", 30);
        Press(hud, "onCashPicked", 20);
        Assert.Equal("50", hud.txtCash.text);
        Assert.Equal(50, Constants.cashcollected);
        HealthController health = hud.player.GetComponent<HealthController>();
        health.health = 90;
        hud.onHealthPicked(25);
        // Health pickups stop at TotalHealth, so 90 + 25 gives 100, and a player at 0 health gets
        // nothing back.
        Assert.Equal(100, health.health);
        health.health = 0;
        hud.onHealthPicked(25);
        Assert.Equal(0, health.health);
        // 20 s left of 60 when 10 are picked up: the bar must last as long as the timer.
        Engine.Run(40.4f);
        hud.onTimePicked(10);
        Engine.Run(1);
        Assert.Equal("00:29", hud.timerText.text);
        Engine.Run(20);
        Assert.True(hud.TimerSprite.ClipRect.width > 0.05f);
        Engine.Run(10);
        Assert.True(hud.TimerSprite.ClipRect.width <= 0);
        Assert.True(hud.playerLoose.isPlaying);
    }

    [Fact]
    public void PlayerHitsFillTheBarThenEndTheGame()
    {
        HudScript hud = Play();
        hud.onPlayerHit(25, 100);
        // The numbers fit the bar showing health lost: a hit that leaves 25 of 100 gives 1 −
        // 25/100 = 0.75.
        Assert.Equal(0.75f, hud.healthBar.Value);
        StringWriter log = new StringWriter();
        // Debug.Log writes to the console, so capturing the console lets the test count analytics
        // events.
        Console.SetOut(log);
        hud.onPlayerHit(0, 100);
        Assert.True(hud.playerLoose.isPlaying);
        // A death before the timer ends shows the fail screen once, not again at 00:00.
        Engine.Run(90);
        // Splitting on the event name gives one more piece than there are matches, so 2 means
        // exactly one fail event.
        Assert.Equal(2, log.ToString().Split("event ESCAPEMission1:Fail").Length);
        Engine.Reset();
        hud = Play(Constants.GAME_MODE.SURVIVAL);
        PreferenceManager.setSurvivalMax(5);
        // One enemy killed makes a survival score of 1; a saved best of 5 stays, and a best of 0
        // is raised to 1.
        hud.spawnManager.enemies[0].GetComponent<HealthController>().getHitWithDamage(100);
        hud.onPlayerHit(0, 100);
        Assert.Equal(1, PreferenceManager.getSurvLast());
        Assert.Equal(5, PreferenceManager.getSurvivalMax());
        PreferenceManager.setSurvivalMax(0);
        hud.onPlayerHit(0, 100);
        Assert.Equal(1, PreferenceManager.getSurvivalMax());
    }

    [Fact]
    public void PauseResumeAndBack()
    {
        HudScript hud = Scene.Build();
        Press(hud, "OnPausePressed");
        Assert.Equal(0, Time.timeScale);
        Assert.True(hud.pausePanel.activeSelf);
        Press(hud, "OnResumePressed");
        Assert.Equal(1, Time.timeScale);
        Assert.False(hud.pausePanel.activeSelf);
        // Resume does not bring up the play controls before continue has been pressed.
        Assert.False(hud.hudItems.activeSelf);
        Press(hud, "onMissionContinuePressed");
        Press(hud, "onBackPause");
        Assert.Equal(0, Time.timeScale);
        // The back button pauses like the pause button and also hides the fire buttons.
        Assert.False(hud.fireButtons.activeSelf);
        Press(hud, "OnResumePressed");
        Assert.True(hud.hudItems.activeSelf);
    }

    [Fact]
    public void GameOverResetsEnemiesSlowsTimeAndShowsTheFailScreen()
    {
        HudScript hud = Play();
        GameObject enemy = hud.spawnManager.enemies[0];
        enemy.transform.position = new Vector3(5, 0, 0);
        hud.gameOver();
        Assert.True(hud.playerLoose.isPlaying);
        // The enemy goes back to (0, 0, 0), where its Start recorded it on first activation,
        // before it was moved to (5, 0, 0).
        Assert.Equal(new Vector3(0, 0, 0), enemy.transform.position);
        Assert.True(enemy.GetComponent<AIController>().hudOverride);
        Assert.Equal(0.1f, Time.timeScale);
        // At a time scale of 0.1, each 0.02 s frame adds only 0.002 s of Time.time, so 5.1 s of
        // frames is about 0.51 s of game time.
        Engine.Run(5.1f);
        Assert.Equal(1, Time.timeScale);
        Engine.Run(0.6f);
        Assert.False(hud.player.GetComponent<CharacterController>().enabled);
        Assert.True(hud.player.GetComponent<AttackAnimationEventReciever>().weapon.GetComponent<Rigidbody>().isKinematic);
        Engine.Run(3);
        Assert.True(hud.levelFailComplete.activeSelf);
        // With an ad loaded, each ad close starts the fail screen once, also after a second game over.
        Engine.Reset();
        hud = Play();
        hud.GetComponent<ShowTapdaq>().tapdaqManager.PH2_Ad.isloaded = true;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        hud.gameOver();
        hud.gameOver();
        Engine.Run(20);
        // Three pieces mean two fail events, one for each game over, since this ad closes as soon
        // as it is shown.
        Assert.Equal(3, log.ToString().Split("event ESCAPEMission1:Fail").Length);
    }

    [Fact]
    public void LevelCompleteSavesCashXpAndProgress()
    {
        HudScript hud = Play();
        PreferenceManager.setPlayerCash(100);
        EnergyManager.UseEnergy();
        Press(hud, "onCashPicked", 900);
        new GameObject("Bonus") { tag = "CashBonus" }.AddComponent<Bonus>().value = 150;
        hud.lvlComplete(true);
        // Saved cash is the 100 already saved, plus the 900 picked up, plus the 150 on the
        // CashBonus-tagged object.
        Assert.Equal(1150, PreferenceManager.getPlayerCash());
        Assert.Equal(105, PreferenceManager.getXP());
        Assert.Equal(2, PreferenceManager.getEscapeLevel());
        Engine.Run(3);
        Assert.True(hud.levelFailComplete.activeSelf);
        Assert.True(Shown(hud.LevelUp));
        // 105 XP gives an XP level of 1 + 105 / 100 = 2, above the level 1 shown before, so the
        // level-up screen shows 2.
        Assert.Equal("2", hud.levelUpScreenVal.text);
        Assert.Equal(5, EnergyManager.energy);
        Engine.Reset();
        Constants.level = 1;
        hud = Play(Constants.GAME_MODE.RIOT);
        hud.lvlComplete(false);
        hud.lvlComplete(false);
        // Completing the same riot level twice unlocks only one more level, from 1 to 2.
        Assert.Equal(2, PreferenceManager.getRiotLevel());
        Engine.Run(15);
        Assert.True(hud.levelFailComplete.activeSelf);
        Assert.False(Shown(hud.LevelUp));
    }

    [Fact]
    public void LevelUpContinueAsksForARatingUntilRated()
    {
        HudScript hud = Play();
        PreferenceManager.setXP(100);
        Press(hud, "OnLevelUpContinuePressed");
        Engine.Run(1);
        // 100 XP is XP level 2, and continuing from the level-up screen brings up the rating
        // request.
        Assert.True(Shown(hud.RateUs));
        Press(hud, "RateUsLATER");
        Engine.Run(1);
        Assert.False(Shown(hud.RateUs));
        Assert.False(PreferenceManager.HasRatedUs);
        Press(hud, "RateUsYES");
        Assert.Equal(Constants.BITLY_GOOGLE_PLAY_LINK, Application.openedURL);
        Assert.True(PreferenceManager.HasRatedUs);
        Press(hud, "OnLevelUpContinuePressed");
        Engine.Run(1);
        Assert.False(Shown(hud.RateUs));
        PreferenceManager.HasRatedUs = false;
        PreferenceManager.setXP(200);
        Press(hud, "OnLevelUpContinuePressed");
        Engine.Run(1);
        // The tests expect no request at 200 XP, which is level 3, even with the rating flag
        // cleared.
        Assert.False(Shown(hud.RateUs));
        Press(hud, "RateUsNO");
        Assert.True(PreferenceManager.HasRatedUs);
    }

    [Fact]
    public void MenuNextAndRetryLoadTheRightScene()
    {
        HudScript hud = Play(Constants.GAME_MODE.RIOT);
        hud.OnMenuPressed();
        Assert.Equal(Constants.GAME_MODE.ESCAPE, Constants.SelectedGameMode);
        Engine.Run(0.04f);
        Assert.Equal("Menu", Application.loadedLevelName);
        Press(hud, "onRetryPressed");
        Engine.Run(0.04f);
        Assert.Equal("office environment", Application.loadedLevelName);
        Assert.Equal(4, EnergyManager.energy);
        MoPubManager.INTERSTITIAL_AD_STATE = MoPubManager.INTERSTITIAL_STATES.READY;
        hud.onNextPressed();
        Engine.Run(1.9f);
        // With an interstitial ready, next waits: the menu loads only between 1.9 s and 2.1 s.
        Assert.Equal("office environment", Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.True(Constants.OnNextPressed);
        Assert.Equal("Menu", Application.loadedLevelName);
        MoPubManager.INTERSTITIAL_AD_STATE = MoPubManager.INTERSTITIAL_STATES.NOT_READY;
        EnergyManager.energy = 0;
        Press(hud, "onRetryPressed");
        Engine.Run(0.04f);
        // With no energy left, a retry goes to the menu instead.
        Assert.Equal("Menu", Application.loadedLevelName);
        EnergyManager.energy = 5;
        Constants.retryWithPromoTank = true;
        Press(hud, "onRetryPressed");
        Engine.Run(0.04f);
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.True(Constants.hasPlayedWithPromo);
        Assert.False(Constants.retryWithPromoTank);
        // A retry with the promo tank goes to the menu, records the promo play, clears the request
        // and uses no energy.
        Assert.Equal(5, EnergyManager.energy);
    }
}

// Does the host's part: builds what a level scene holds, wires the HUD and plays an escape level
// as a player would, printing what the HUD shows.
using System;
using UnityEngine;

// Mode and level are static and must be set before Scene.Build, because the HUD reads the mode
// while it is wired: the tests see the time panel and kick button turned on or off straight after
// Build, with no frame run.
Constants.SelectedGameMode = Constants.GAME_MODE.ESCAPE;
Constants.Selected_Level = 1;
HudScript hud = Scene.Build();
// Read when continue is pressed: the tests see 75 s appear as 01:15 at that moment.
hud.timeToComplete = 75;
hud.setMissionDetailText("Get out of the office before the night ends");
// 0.5 s is 25 frames of 0.02 s, by which time the tests find the mission screen fully shown.
Engine.Run(0.5f);
Console.WriteLine("Mission screen: " + hud.missionDetail.text + " / " + hud.missionDetail1.text);

// SendMessage looks the handler up by name on every component of the HUD object, private methods
// included, so button handlers need not be public.
hud.gameObject.SendMessage("onMissionContinuePressed");
Engine.Run(3);
Console.WriteLine("Timer: " + hud.timerText.text + ", HUD shown: " + hud.hudItems.activeSelf);

// The amount reaches the handler only because the handler takes one parameter; handlers without a
// parameter get no argument.
hud.gameObject.SendMessage("onCashPicked", 250);
Console.WriteLine("Cash: " + hud.txtCash.text);

// The continue press activates this enemy, so its AIController has already recorded its spot in
// Start during the frames above.
GameObject enemy = hud.spawnManager.enemies[0];
GameObject door = new GameObject("Door") { tag = "BlockedDoor" };
GameObject explosion = new GameObject("Explosion");
explosion.AddComponent<AudioSource>();
explosion.AddComponent<CapsuleCollider>();
// The door hit needs a DoorExplosion object, because the tests expect a copy of it placed at the
// door.
explosion.AddComponent<ExplosionScript>().DoorExplosion = new GameObject("DoorExplosion");
Engine.Run(0.02f);
// One explosion hit takes 50 of the enemy's 100 health, so the line below prints 50 and, with the
// door turned off, False.
explosion.SendMessage("OnCollisionEnter", new Collision(enemy));
explosion.SendMessage("OnCollisionEnter", new Collision(door));
Console.WriteLine("Enemy health: " + enemy.GetComponent<HealthController>().health + ", door standing: " + door.activeSelf);

// Saves at once: with no cash saved before, the 250 picked up is saved as 250, and the unlocked
// escape level goes from 1 to 2; the complete screen needs about 3 s more.
hud.lvlComplete(true);
Engine.Run(3);
Console.WriteLine("Complete screen shown: " + hud.levelFailComplete.activeSelf);
Console.WriteLine("Saved cash: " + PreferenceManager.getPlayerCash() + ", XP: " + PreferenceManager.getXP() + ", escape level unlocked: " + PreferenceManager.getEscapeLevel());

/// <summary>
/// Builds every object the HUD's fields point to, each as its own root object; the example and the
/// tests share this one builder.
/// </summary>
public static class Scene
{
    // The HUD stays inactive while it is wired, as in a scene, so its OnEnable sees every field.
    public static HudScript Build()
    {
        GameObject hudObject = new GameObject("HUD");
        hudObject.SetActive(false);
        hudObject.AddComponent<TapdaqCaller>();
        hudObject.AddComponent<ShowTapdaq>();
        HudScript hud = hudObject.AddComponent<HudScript>();
        hud.FollowMe = Part<AudioSource>("FollowMe");
        hud.playerWin = Part<AudioSource>("PlayerWin");
        hud.playerLoose = Part<AudioSource>("PlayerLoose");
        hud.levelUpSound = Part<AudioSource>("LevelUpSound");
        hud.timerText = Part<TextMesh>("TimerText");
        hud.txtCash = Part<TextMesh>("CashText");
        hud.missionDetail = Part<TextMesh>("MissionDetail");
        hud.missionDetail1 = Part<TextMesh>("MissionNight");
        hud.levelUpScreenVal = Part<TextMesh>("LevelUpValue");
        hud.TimerSprite = Part<tk2dClippedSprite>("TimerSprite");
        hud.healthBar = Part<tk2dUIProgressBar>("HealthBar");
        hud.timepanel = new GameObject("TimePanel");
        hud.hudItems = new GameObject("HudItems");
        hud.fireButtons = new GameObject("FireButtons");
        hud.KickButton = Hidden("KickButton");
        hud.pausePanel = Hidden("PausePanel");
        hud.levelFailComplete = Hidden("LevelFailComplete");
        hud.cameraEffect = Hidden("CameraEffect");
        hud.MissionScreen = Screen("MissionScreen");
        hud.LevelUp = Screen("LevelUp");
        hud.RateUs = Screen("RateUs");

        hud.player = new GameObject("Player") { tag = Constants.TANK3D_TAG_PLAYER };
        hud.player.AddComponent<HealthController>();
        hud.player.AddComponent<CharacterController>();
        hud.player.AddComponent<AttackAnimationEventReciever>().weapon = new GameObject("Weapon");
        hud.player.GetComponent<AttackAnimationEventReciever>().weapon.AddComponent<Rigidbody>();

        // Starts hidden and at (0, 0, 0); the continue press activates it through EnableEnemies,
        // and only then does its Start record that spot as its default location.
        GameObject enemy = Hidden("Enemy");
        enemy.tag = Constants.TANK3D_TAG_ENEMY;
        enemy.AddComponent<HealthController>();
        enemy.AddComponent<AIController>();
        hud.spawnManager = Part<EnemySpawnManager>("EnemySpawnManager");
        hud.spawnManager.enemies = new[] { enemy };
        hud.spawnManager.wife = new GameObject("Wife");
        hud.spawnManager.def.isEscapeLevel = true;

        hudObject.SetActive(true);
        return hud;
    }

    static T Part<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    static GameObject Hidden(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    // Position 0 shows the screen and position 1 hides it; it starts hidden.
    static AnimateTweenUsingPositionArray Screen(string name)
    {
        AnimateTweenUsingPositionArray screen = Part<AnimateTweenUsingPositionArray>(name);
        screen.positions = new[] { new Vector3(0, 0, 0), new Vector3(0, 20, 0) };
        screen.transform.localPosition = screen.positions[1];
        return screen;
    }
}

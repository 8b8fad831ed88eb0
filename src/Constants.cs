public class Constants
{
    public enum GAME_MODE { ESCAPE, RIOT, SURVIVAL }

    public static int Selected_Level = 1;
    public static GAME_MODE SelectedGameMode;
    public static int cashcollected;
    public static int lastSurvKilled;
    public static bool isGameOver;
    public static bool retryWithPromoTank;
    public static bool hasPlayedWithPromo;
    public static bool OnNextPressed;
    // The XP level last shown on a level-up screen.
    public static int level = 1;

    public const string TANK3D_TAG_ENEMY = "Enemy";
    public const string TANK3D_TAG_PLAYER = "Player";
    public const string BITLY_GOOGLE_PLAY_LINK = "https://play.google.com/store/apps";

    // The mode's name, as used in analytics events.
    public static string Return_Game_Mode()
    {
        return SelectedGameMode.ToString();
    }
}

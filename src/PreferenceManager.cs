/*
 * Reads and writes saved progress as integers in PlayerPrefs, one key per value. Values never
 * written read as 0, except the two unlocked-level counts, which read as 1. The XP level is
 * derived from XP, not stored.
 */
using UnityEngine;

public class PreferenceManager
{
    public static int getSurvLast() { return PlayerPrefs.GetInt("SurvLast"); }
    public static void setSurvLast(int value) { PlayerPrefs.SetInt("SurvLast", value); }

    public static int getSurvivalMax() { return PlayerPrefs.GetInt("SurvivalMax"); }
    public static void setSurvivalMax(int value) { PlayerPrefs.SetInt("SurvivalMax", value); }

    public static int getPlayerCash() { return PlayerPrefs.GetInt("PlayerCash"); }
    public static void setPlayerCash(int value) { PlayerPrefs.SetInt("PlayerCash", value); }

    public static int getXP() { return PlayerPrefs.GetInt("XP"); }
    public static void setXP(int value) { PlayerPrefs.SetInt("XP", value); }

    // The first level of each mode is open from the start.
    public static int getEscapeLevel() { return PlayerPrefs.GetInt("EscapeLevel", 1); }
    public static void setEscapeLevel(int value) { PlayerPrefs.SetInt("EscapeLevel", value); }

    public static int getRiotLevel() { return PlayerPrefs.GetInt("RiotLevel", 1); }
    public static void setRiotLevel(int value) { PlayerPrefs.SetInt("RiotLevel", value); }

    // Every 100 XP is one level.
    public static int getXP_LEVEL()
    {
        // Integer division: 99 XP is level 1, and 100 to 199 XP is level 2.
        return 1 + getXP() / 100;
    }

    public static bool HasRatedUs
    {
        get { return PlayerPrefs.GetInt("HasRatedUs") == 1; }
        // Stored as 1 or 0; any stored value other than 1 reads as false.
        set { PlayerPrefs.SetInt("HasRatedUs", value ? 1 : 0); }
    }
}

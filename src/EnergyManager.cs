/*
 * Keeps a play-energy count in PlayerPrefs that reads as 5 until first written; a play needs at
 * least 1, each use takes 1, and FillEnergy sets the count back to 5.
 */
using UnityEngine;

public class EnergyManager
{
    private const int MaxEnergy = 5;

    // Full when never set.
    public static int energy
    {
        get { return PlayerPrefs.GetInt("Energy", MaxEnergy); }
        set { PlayerPrefs.SetInt("Energy", value); }
    }

    public static bool HasEnoughEnergyToPlay()
    {
        return energy >= 1;
    }

    public static void UseEnergy()
    {
        energy--;
    }

    public static void FillEnergy()
    {
        energy = MaxEnergy;
    }
}

/*
 * Holds the level's enemies, a wife object and the level definition; EnableEnemies activates every
 * enemy in the array, so the array must be set first.
 */
using System;
using UnityEngine;

public class EnemySpawnManager : MonoBehaviour
{
    public GameObject wife;
    public LevelDefinition def = new LevelDefinition();
    public bool survival_mode_started;
    public GameObject[] enemies;

    public void EnableEnemies()
    {
        foreach (GameObject enemy in enemies)
        {
            enemy.SetActive(true);
        }
    }
}

[Serializable]
public class LevelDefinition
{
    public bool isEscapeLevel;
}

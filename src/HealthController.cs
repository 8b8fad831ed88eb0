using UnityEngine;

public class HealthController : MonoBehaviour
{
    public float health = 100;
    public float TotalHealth = 100;

    public void getHitWithDamage(float damage)
    {
        health -= damage;
        // A killed enemy counts toward the survival score that HudScript saves.
        if (health <= 0 && gameObject.tag == Constants.TANK3D_TAG_ENEMY)
        {
            health = 0;
            Constants.lastSurvKilled++;
            gameObject.SetActive(false);
        }
    }
}

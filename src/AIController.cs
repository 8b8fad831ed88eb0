/*
 * Remembers where the enemy stood at its first Start and moves it back there on request;
 * OnAttackEnd clears the attacking flag.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
    public bool hudOverride;
    public bool attacking;
    private Vector3 defaultLocation;

    void Start()
    {
        defaultLocation = transform.position;
    }

    public void MoveToDefaultLocation()
    {
        transform.position = defaultLocation;
    }

    public void OnAttackEnd()
    {
        attacking = false;
    }
}

/*
 * Holds only an integer value; the tests read it as a cash bonus.
 */
using UnityEngine;

public class Bonus : MonoBehaviour
{
    public int value;
}

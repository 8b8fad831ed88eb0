using UnityEngine;
using System.Collections;

public class EnemyCinematicBehaviour : MonoBehaviour {

	public Animator anim;
	
	// Use this for initialization
	void Start () {
        StartCoroutine(Attack());
    }
	
	// Update is called once per frame
	void Update () {

    }
    public IEnumerator Attack(){
        // Loops until this object is destroyed or deactivated, re-firing the attack trigger every
        // 0.5 s.
        while (true){
            anim.SetTrigger("TriggerAttack2");
            yield return new WaitForSeconds(0.5f);
        }
    }
}

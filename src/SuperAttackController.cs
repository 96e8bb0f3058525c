/*
 * Shows a special-attack effect at a fixed spot and half scale for one second, then destroys it
 * and raises moveEnd, which MonsterAttackAI subscribes to in SpecialAttack.
 */
using UnityEngine;
using System.Collections;
using System;

public class SuperAttackController : MonoBehaviour {

    public event EventHandler moveEnd;

	// Use this for initialization
	void Start () {
        transform.position = new Vector2(-2.5f, -4f);
        transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        StartCoroutine(DestroySuperAttack());
	}
	
    private IEnumerator DestroySuperAttack()
    {
        yield return new WaitForSeconds(1.0f);

        Destroy(gameObject);
        moveEnd(this, EventArgs.Empty);
    }
}

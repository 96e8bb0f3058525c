/*
 * Plays the first child's animation while a collider named exactly CodeBox is inside this object's
 * trigger: entering sets the action trigger and leaving sets idle on that child's Animator.
 */
using UnityEngine;
using System.Collections;

public class CodeBoxSpriteMoveController : MonoBehaviour {
    
    private Animator animator;
    private Transform sprite;
    
    private void Start ()
    {
        // Start takes the first direct child, so the object needs at least one child, and that
        // child needs an Animator.
        ArrayList arrayList = new ArrayList();

        foreach (Transform child in gameObject.transform)
        {
            arrayList.Add(child);
        }
        sprite = arrayList[0] as Transform;
        animator = sprite.GetComponent<Animator>();
    }
	
    //-----自定义函数--------------------------------------
    private  void PlayAnimation()
    {
        animator.SetTrigger("action");
    }

    private void StopAnimation()
    {
        animator.SetTrigger("idle");

    }

    //-----触发器函数--------------------------------------
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Enter Enter " + other.name);
        if (other.name == "CodeBox"){
            PlayAnimation();
        }

    }
    private void OnTriggerExit(Collider other)
    {
        Debug.Log("Exit Exit " + other.name);
        if (other.name == "CodeBox"){
            StopAnimation();
        }
    }

}

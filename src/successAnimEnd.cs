/*
 * When the animator leaves the state this behaviour is attached to, the scan_success scene is
 * loaded; entering the state only logs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class successAnimEnd : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator,AnimatorStateInfo stateInfo, int layerIndex){
        Debug.Log("OnStateEnter");
	}

	public  override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        Debug.Log("OnStateExit >>>>>>>>>");
        SceneManager.LoadScene("scan_success");		
	}
}

/*
 * Per-row component that labels its button by bag type and, when pressed, raises the ball or
 * synthesis event that BagController subscribes to.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BagItemInfo : MonoBehaviour {
	public BagController.BagType bagType;
	public string bagID;
	public GameObject button;

	// Use this for initialization
	void Start () {
		switch(bagType){
		case BagController.BagType.Ball:
			button.GetComponentInChildren<Text>().text="使用";
			break;
		case BagController.BagType.Gear:
			button.GetComponentInChildren<Text>().text="合成";
			break;
		}
	}

	public void ButtonDidClick(){
		switch(bagType){
		case BagController.BagType.Ball:
			// The events are raised without a null check, so handlers must already be attached, as
			// AddItemForBag does, before the button is pressed.
			BallOnClickEvent(this,System.EventArgs.Empty);
			break;
		case BagController.BagType.Gear:
			SysthesisOnClickEvent(this,System.EventArgs.Empty);
			break;
		}
	}

	public event System.EventHandler BallOnClickEvent;
	public event System.EventHandler SysthesisOnClickEvent;


}

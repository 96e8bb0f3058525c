/*
 * Shows a message in an alert panel once Start runs, using the msg and title that Global's Show
 * methods set right after instantiating it; a panel with no title label removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AlertViewController : MonoBehaviour {
	public GameObject okButton;
	public GameObject msgLabel;
	public GameObject titleLabel;
	public string msg;
	public string title;
	void Start () {
		msgLabel.GetComponent<Text>().text = msg;
		if (titleLabel != null){
			transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 5, 1);
			titleLabel.GetComponent<Text>().text = title;
		}
		else {
			// Punches for 0.5 seconds, then squashes Y to 0 over 2 seconds, then destroys the
			// panel 5 seconds after that.
			transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 5, 1).OnComplete(()=> {
				transform.DOScaleY(0, 2).OnComplete(() =>{
					Destroy(gameObject, 5f);
				});
			});
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetupMsg(string msg) {
		msgLabel.GetComponent<Text>().text = msg;
	}

	public void close() {
		Destroy(gameObject);
	}
}

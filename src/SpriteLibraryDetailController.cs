/*
 * Opens a detail panel for a chosen model. Each ShowDetail call instantiates a new prefab at the
 * canvas position, parents it at scale 1.5 with both RectTransform corners offset 1800 units down,
 * and fills it through SpriteLibraryDetailView.InitWithModel. That view's Start then animates it
 * into place. Only the latest instance is kept in detailObject.
 */
using UnityEngine;

public class SpriteLibraryDetailController : MonoBehaviour {

	public GameObject detailPrefab;
	private GameObject detailObject;
	public GameObject myCanvas;
	private SpriteLibraryModel model;

	// Use this for initialization
	void Start () {
	
	}

	public void ShowDetail(SpriteLibraryModel model) {
		this.model = model;
		detailObject = Instantiate (detailPrefab, myCanvas.transform.position, Quaternion.identity);
		detailObject.transform.SetParent (myCanvas.transform);
		detailObject.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
		detailObject.GetComponent<RectTransform> ().offsetMax = new Vector2(0f, -1800f);
		detailObject.GetComponent<RectTransform> ().offsetMin = new Vector2(0f, -1800f);
		detailObject.GetComponent<SpriteLibraryDetailView> ().InitWithModel (model);
	}
}

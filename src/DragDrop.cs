/*
 * Lets a UI card be dragged between a set of drag grids and three single-slot drop grids. Pressing
 * shrinks the card to 0.7 and moves it under the root canvas, and dragging makes it follow the
 * mouse. Releasing raycasts at the mouse and parents the card to an empty drop grid it hit, or
 * else to the first drag grid with room, switching between the sprite view and the icon view. Each
 * release then calls UpdateGame on the linked controller and on every subscriber of the static
 * updateGame event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragDrop : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
		private GameObject dropGrid1;
		private GameObject dropGrid2;
		private GameObject dropGrid3;
		private GameObject[] dragGrid;
		private GameObject rootCanvas;
		public GameObject iconView;
		public GameObject spriteView;

		public GameObject initalPlayer;
		private InitalPlayerController initalPlayerController;

		public delegate void UpdateGame ();

		public static event UpdateGame updateGame;


		void Start ()
		{
				init ();
		}

		/// <summary>
		/// Public so a spawner can set initalPlayer first and then call it. FindGameObjectWithTag
		/// returns null when no object carries the tag.
		/// </summary>
		public void init ()
		{
				dropGrid1 = GameObject.FindGameObjectWithTag ("DropGrid1");
				dropGrid2 = GameObject.FindGameObjectWithTag ("DropGrid2");
				dropGrid3 = GameObject.FindGameObjectWithTag ("DropGrid3");
				dragGrid = GameObject.FindGameObjectsWithTag ("DragGrid");
				rootCanvas = GameObject.FindGameObjectWithTag ("RootPanel");
				if (initalPlayer != null) {
						initalPlayerController = initalPlayer.GetComponent<InitalPlayerController> ();
				}
		}



		public void OnDrag (PointerEventData eventData)
		{
				gameObject.GetComponent <RectTransform> ().pivot.Set (0, 0);
				transform.position = Input.mousePosition;
		}

		public void OnPointerDown (PointerEventData eventData)
		{
				transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
				transform.SetParent (rootCanvas.transform); 
		}

		public void OnPointerUp (PointerEventData eventData)
		{
				transform.localScale = new Vector3 (1, 1, 1);
				RaycastHit2D hit = Physics2D.Raycast (Input.mousePosition, -Vector2.up);
				if (hit.collider != null) {
						// A drop grid accepts the card only while it has no children, so each slot
						// holds one card.
						if (hit.collider.gameObject.name == "DropGrid1" && dropGrid1.transform.childCount == 0) {
								transform.SetParent (dropGrid1.transform);
								InDrop ();
						} else if (hit.collider.gameObject.name == "DropGrid2" && dropGrid2.transform.childCount == 0) {
								transform.SetParent (dropGrid2.transform);
								InDrop ();
						} else if (hit.collider.gameObject.name == "DropGrid3" && dropGrid3.transform.childCount == 0) {
								transform.SetParent (dropGrid3.transform);
								InDrop ();
						} else if (hit.collider.gameObject.name == "DragGrid") {
								transform.SetParent (DragToGrid ());
								InDrag ();
					
						} else {
								transform.SetParent (DragToGrid ());
								InDrag ();
						}
				} else {
						transform.SetParent (DragToGrid ());
						InDrag ();
				}
				if (initalPlayerController != null) {
						initalPlayerController.UpdateGame ();
				}
				if (updateGame != null) {
						updateGame ();
				}
		}

		/// <summary>
		/// Returns the first drag grid with fewer than nine children; counts of 9 and 4 pick the
		/// second. When every grid is full it falls back to the last one.
		/// </summary>
		Transform DragToGrid ()
		{
				foreach (GameObject obj in dragGrid) {
						if (obj.transform.childCount >= 9) {
								Debug.Log ("full");
						} else {
								return obj.transform;
						}
				}
				return dragGrid [dragGrid.Length - 1].transform;
		}

		public void InDrop ()
		{
				iconView.SetActive (false);
				spriteView.SetActive (true);
		}

		public void InDrag ()
		{
				iconView.SetActive (true);
				spriteView.SetActive (false);
		}



}

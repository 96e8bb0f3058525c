/*
 * Moves the object away from its start position in a loop driven by game time, wrapping after one
 * tile length; when both tile sizes are set, the X branch runs last and its position wins.
 */
using UnityEngine;

public class BGScroller : MonoBehaviour {
	public float scrollSpeed;//背景滚动速度
	public float tileSizeZ;
	public float tileSizeX;

	private Vector3 startPosition;
	void Start () {
		startPosition = transform.position;
	}
	
	void Update () {
		if (tileSizeZ != 0) {
			// Mathf.Repeat wraps the distance into 0 up to tileSizeZ; with scrollSpeed 2 and
			// tileSizeZ 10, at time 6 the distance is 12, which wraps to 2.
			float newPostion = Mathf.Repeat(Time.time * scrollSpeed,tileSizeZ);
			transform.position = startPosition + new Vector3(-1, 1, 0) * newPostion;
		}

		if (tileSizeX != 0) {
			float newPostion = Mathf.Repeat(Time.time * scrollSpeed,Mathf.Abs(tileSizeX));
			// The sign of tileSizeX picks the direction, and its magnitude is the wrap length.
			if (tileSizeX > 0) {
				transform.position = startPosition + Vector3.left * newPostion;
			}else{
				transform.position = startPosition + Vector3.right * newPostion;
			}
		}
	}
	
}

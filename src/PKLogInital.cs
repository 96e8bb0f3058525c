/*
 * Spawns the log panel prefab under the canvas as its third child, at 1.5 scale and offset about
 * 1800 units down. This matches the closed pose that PKLogController.Close tweens a panel to.
 */
using UnityEngine;

public class PKLogInital : MonoBehaviour
{
    public GameObject prefab;
    public GameObject myCanvas;
    void Start ()
    {
    }

    public void ShowLog ()
    {
        GameObject obj = Instantiate (prefab, myCanvas.transform.position, Quaternion.identity);
        obj.transform.SetParent (myCanvas.transform);
        obj.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
        obj.transform.GetComponent<RectTransform> ().SetSiblingIndex (2);
        obj.GetComponent<RectTransform> ().offsetMax = new Vector2 (0, -1858);
        obj.GetComponent<RectTransform> ().offsetMin = new Vector2 (0, -1800);
    }
}

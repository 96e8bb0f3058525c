/*
 * Applies the configured sorting order at startup, either on a Canvas on this object or on every
 * active Renderer beneath it.
 */
using UnityEngine;


/// <summary>
/// UI特效控制 启动时设置排序层级
/// </summary>
public class UIDepth : MonoBehaviour {

    public int order;
    public bool isUI = true;

	// Use this for initialization
	void Start () {
        if ( isUI)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = gameObject.AddComponent<Canvas>();
            }
            // Without overrideSorting, a nested Canvas takes its parent's order and sortingOrder
            // has no effect.
            canvas.overrideSorting = true;
            canvas.sortingOrder = order;

        }
        else
        {
               Renderer[] renderers = GetComponentsInChildren<Renderer>();
                foreach (Renderer r in renderers)
                {
                    r.sortingOrder = order;
                }
        }


	}

}

/*
 * Makes this object's button act as a back key. A click closes the log panel found by name if that
 * panel is open; otherwise, or when no such panel exists, it loads the Main scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PKLogBack : MonoBehaviour
{
    void Start ()
    {
        Button btn = GetComponent<Button> ();
        btn.onClick.AddListener (()=>{
            
            GameObject log = GameObject.Find("日志");
            if(log != null)
            {
                PKLogController con = log.GetComponent<PKLogController>();
                if(con.isOpen)
                {
                    con.Close();
                }
                else
                {
                    SwitchToMain();
                }
            }
            else
            {
                SwitchToMain();
            }
            
        });
    }

    void SwitchToMain ()
    {
        GetComponent<LoadNewScene> ().OnStartGame ("Main");
    }
}

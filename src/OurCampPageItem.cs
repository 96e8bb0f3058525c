/*
 * Fills one page with creature cards, cloning prefabItem once per data entry under the template's
 * parent and keeping the clones in listItem; an empty list leaves the page empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class OurCampPageItem : MonoBehaviour
{
    public OurCampItem prefabItem;

    //存放 item 的 容器
    private List<OurCampItem> listItem = new List<OurCampItem>();

    public void Init(List<MySpriteInfo> datas)
    {
        int count = datas.Count;
        for (int i = 0; i < count; i++)
        {
            listItem.Add(CreateItem(datas[i]));
        }
    }

    OurCampItem CreateItem(MySpriteInfo data)
    {
        OurCampItem instance = Instantiate<OurCampItem>(prefabItem);
        instance.gameObject.SetActive(true);
        instance.transform.SetParent(prefabItem.transform.parent);
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
        instance.Init(data);

        return instance;
    }
}

/*
 * Shows one creature card. Init copies a MySpriteInfo into the public fields and pushes the name,
 * level, images, attribute icon and colour into the UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class OurCampItem : MonoBehaviour
{
    //名字
    public string spriteName;
    public string power;
    public string level;

    public Sprite icon;
    public Sprite sprite;

    public string id;

    public GameObject nameLabel;
    public GameObject[] levelLabels;

    public GameObject iconViewIcon;
    public GameObject spriteViewIcon;

    //属性图标
    public Image[] attrIconView;

    //底色
    public Image[] attrColorView;

    public void Init(MySpriteInfo data)
    {
        spriteName = data.name;
        level = data.level;
        power = data.power;
        id = data.id;
        icon = data.iconImg;
        sprite = data.spriteImg;

        nameLabel.GetComponent<Text>().text = spriteName;

        // Every level label gets the same text; level "5" becomes "5级".
        foreach (var item in levelLabels)
        {
            item.GetComponent<Text>().text = level + "级";
        }

        iconViewIcon.GetComponent<Image>().sprite = icon;
        spriteViewIcon.GetComponent<Image>().sprite = sprite;

        // Both arrays need at least two entries, and each receives the same attribute icon or
        // colour.
        attrIconView[0].sprite = data.attrImg;
        attrIconView[1].sprite = data.attrImg;
        attrColorView[0].color = data.attrColor;
        attrColorView[1].color = data.attrColor;
    }
}

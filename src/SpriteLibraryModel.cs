using UnityEngine;

/// <summary>
/// Plain data for one creature of the library, filled by LibraryController from the server's
/// reply. Numbers stay strings, as the server sends them.
/// </summary>
public class SpriteLibraryModel {
	public string name;
	public string level;
	public string attribute;
	public string desc;
	public string normalAttack;
	public string specialAttack;
	public string hp;
	public string normalAttackValue;
	public string specialAttackValue;
	public string power;
	public string star;
	public string iconImg;
	public string id;
	public string num;
	public string needNum;
	public string sprite;
	public string detailImage;
	public Sprite attributeIcon;
	public Sprite attributeBackground;
	public Sprite detailBackImage;
	public Color backgroundColor;
	public Color backgroundDarkColor;
	public bool isMine;
	/// <summary>
	/// Upgrading stops at this level.
	/// </summary>
	public int maxLevel = 10;
}

/*
 * Builds two name-keyed lookups on Start: the attribute sprites, and the attribute colors, each
 * matched to the sprite at the same array index.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllAttrController : MonoBehaviour {
	public Sprite[] allAttr;
	public Dictionary<string, Sprite> allAttrDictonary;

	public Color[] allAttributeColor;
	public  Dictionary<string, Color> allAttributeColorDictionary;

	void Start () {
		allAttrDictonary = new Dictionary<string, Sprite>();
		foreach (Sprite item in allAttr){
			// A repeated name keeps its first sprite, because Add would throw on the duplicate
			// key.
			if (!allAttrDictonary.ContainsKey(item.name)){
				allAttrDictonary.Add(item.name, item);
			}
		}

		allAttributeColorDictionary = new Dictionary<string, Color>();
		// allAttributeColor[i] pairs with allAttr[i], so both Inspector arrays must stay in the
		// same order.
		for (int i=0; i<allAttributeColor.Length; i++){
			if (!allAttributeColorDictionary.ContainsKey(allAttr[i].name)){
				allAttributeColorDictionary.Add(allAttr[i].name, allAttributeColor[i]);
			}
		}
	}
}

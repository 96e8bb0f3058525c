/*
 * Turns the icon and sprite arrays set in the Inspector into name-keyed dictionaries on Start;
 * they stay null until Start has run, and the first sprite with a repeated name wins.
 */
using UnityEngine;
using System.Collections.Generic;
public class AllSpriteController : MonoBehaviour {
	public Sprite[] allIcon;
	public Sprite[] allSprite;

	public Dictionary<string, Sprite> allIconDictonary;
	public Dictionary<string, Sprite> allSpriteDictonary;

	void Start () {
		allIconDictonary = new Dictionary<string, Sprite>();
		foreach (Sprite item in allIcon){
			if (!allIconDictonary.ContainsKey(item.name)){
				allIconDictonary.Add(item.name, item);
			}
		}

		allSpriteDictonary = new Dictionary<string, Sprite>();
		foreach (Sprite item in allSprite){
			if (!allSpriteDictonary.ContainsKey(item.name)){
				allSpriteDictonary.Add(item.name, item);
			}
		}
	}
}

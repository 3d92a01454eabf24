/*
 * Asset describing one credits entry: name, picture, biography text and web links.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "CreditsPersonData")]
public class CreditsPersonData : ScriptableObject
{
	public string personName;
	public Sprite image;
	public string bioString;
	public List<WebLink> webLinks;
}

/*
 * Serializable containers that hold a list of named float features so Unity can serialize them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpecialItemFeature
{
	[SerializeField]
	public string featureName;
	[SerializeField]
	public float featureValue;
}

[System.Serializable]
public class SpecialItemInfo
{
	[SerializeField]
	public List<SpecialItemFeature> features = new List<SpecialItemFeature>();
}

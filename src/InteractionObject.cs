using UnityEngine;
using System;

/// <summary>
/// Contract for player-usable objects with a sprite, a name and an interaction check.
/// </summary>
public interface InteractionObject
{
	void OnUse(Player player);
	Sprite GetSprite{get;}
	String GetName{get;}

	bool CanInteract(Player player);
}

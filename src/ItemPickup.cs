/*
 * When any collider enters and gameLogic is set, removes the item, clears info.item so the
 * generator's Renew can recreate it, spawns the effect, plays a sound and reports the pickup.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ItemPickup : MonoBehaviour {
	[NonSerialized]
	public GameLogic gameLogic;
	[NonSerialized]
	public PlatformItemInfo info;
	[NonSerialized]
	public GameObject effect;
	
	public virtual void OnTriggerEnter(Collider other) {
		if (gameLogic != null) {
			Destroy(gameObject);
			info.item = null;
			if (effect != null)
				Instantiate(effect, transform.position, Quaternion.identity);
			Utils.PlaySfx("pickup", 1f);
			gameLogic.OnItemPickup(info);
		}
	}
}

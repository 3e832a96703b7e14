/*
 * Holds only a damage value set in the Inspector, and nothing here reads it.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {
	
	[Header("Settings")][Space(10)]
	[SerializeField]
	private float damage;

}

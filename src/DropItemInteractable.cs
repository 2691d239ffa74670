/*
 * MonoBehaviour component whose startup and per-frame hooks are both empty.
 */
using UnityEngine;

public class DropItemInteractable : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}

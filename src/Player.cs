/*
 * A MonoBehaviour whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}

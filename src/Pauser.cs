/*
 * Marks an object to pause: Pause disables the enabled behaviours on every object that carries a
 * Pauser (its tweens and animators among them), and Resume enables the same ones again.
 */
using System;
using UnityEngine;

public class Pauser : MonoBehaviour {

	private Behaviour[] pauseBehavs = null;	//停止中のBehaviour

	public static void Pause(){
		foreach(Pauser p in FindObjectsOfType<Pauser>()){
			p.OnPause();
		}
	}

	public static void Resume(){
		foreach(Pauser p in FindObjectsOfType<Pauser>()){
			p.OnResume();
		}
	}

	void OnPause(){
		if(pauseBehavs != null){
			return;
		}
		pauseBehavs = Array.FindAll(GetComponentsInChildren<Behaviour>(), b => b.enabled && b != this);
		foreach(Behaviour b in pauseBehavs){
			b.enabled = false;
		}
	}

	void OnResume(){
		if(pauseBehavs == null){
			return;
		}
		foreach(Behaviour b in pauseBehavs){
			b.enabled = true;
		}
		pauseBehavs = null;
	}
}

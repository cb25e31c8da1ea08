/*
 * Pulls logoObj down to logoTopObj's height once at start if it sits higher, leaving x and z
 * unchanged.
 */
using UnityEngine;

public class LogoController : MonoBehaviour {

	public GameObject logoObj;
	public GameObject logoTopObj;

	void Start () {

		if(logoObj.transform.position.y > logoTopObj.transform.position.y){
			Vector3 movePos = logoObj.transform.position;
			movePos.y = logoTopObj.transform.position.y;
			logoObj.transform.position = movePos;
		}
	}

	void Update () {
	
	}
}

/*
 * Logs the given name when its Touched method is called.
 */
using UnityEngine;
public class TouchMe : MonoBehaviour {
	public void Touched(string name) {
		Debug.Log ("Touched:" + name);
	}

}

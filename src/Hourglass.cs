/*
 * Rocks the object about its z axis, up to 10 degrees either way.
 */
using UnityEngine;

public class Hourglass : MonoBehaviour {

	void Start () {
	    
	}
	
	void Update () {
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Sin(Time.realtimeSinceStartup) * 10));
	}
}

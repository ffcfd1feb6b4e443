/*
 * Bobs the object around its start position, up to 0.02 sideways and 0.03 up or down, on real
 * time.
 */
using UnityEngine;

public class Baloon : MonoBehaviour {

    Vector3 startPos;

	void Start () {
	    startPos = transform.position;
	}
	
	void Update () {
        transform.position = startPos + new Vector3(Mathf.Cos(Time.realtimeSinceStartup * 0.25f) * 0.02f, Mathf.Sin(Time.realtimeSinceStartup * 0.5f) * 0.03f, 0);
	}
}

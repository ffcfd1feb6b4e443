/*
 * Animates a question cloud. Shake makes it wobble for half a second, and Consume attaches it to
 * the main camera and shrinks it away.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour {

    const float shakeLen = 0.5f;

    /// <summary>
    /// -999 keeps the shake test false until Shake is first called.
    /// </summary>
    float shakeStart = -999f;
    bool consumation = false;

	void Start () {
	    
	}

    void FixedUpdate() {
    }
	
	void Update () {
        if(Time.timeSinceLevelLoad - shakeStart < shakeLen) {
            float a = Mathf.Sin(Time.timeSinceLevelLoad * 50) * 60;
            // Fades the swing out over shakeLen: 0.25 s after Shake, k is 0.5, so the target angle
            // is at most 30 degrees.
            float k = 1 - Mathf.Clamp01((Time.timeSinceLevelLoad - shakeStart) / shakeLen);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0, 0, a * k)), Time.deltaTime * 10);
        }

        if(consumation) {
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 5);
            transform.localPosition -= new Vector3(2.5f, -1f, 0f) * Time.deltaTime;
        }
	}

    public void Shake() {
        shakeStart = Time.timeSinceLevelLoad;
    }

    public void Consume() {
        transform.parent = Camera.main.transform;
        consumation = true;
    }
}

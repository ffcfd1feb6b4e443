/*
 * Keeps an analytics session open while the app is in front. It survives scene loads, starts a
 * session on Start and on resume, and ends it on pause, quit or destroy.
 */
using UnityEngine;

public class Flurry: MonoBehaviour {

    string FLURRY_API = "";

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }



    void Start()
    {
        FlurryAgent.Instance.onStartSession(FLURRY_API);
    }

    void OnDestroy()
    {
        FlurryAgent.Instance.onEndSession();
    }

    void OnApplicationQuit()
    {
        FlurryAgent.Instance.onEndSession();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            FlurryAgent.Instance.onEndSession();
        }
        else
        {
            FlurryAgent.Instance.onStartSession(FLURRY_API);
        }
    }
}

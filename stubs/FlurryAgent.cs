// Stand-in for the analytics plug-in: sends nothing, keeps whether a session is open and how many were started.
using UnityEngine;

public class FlurryAgent {
    static readonly FlurryAgent instance = new FlurryAgent();

    public static FlurryAgent Instance {
        get { return instance; }
    }

    public bool SessionOpen { get; private set; }
    public int SessionsStarted { get; private set; }

    public void onStartSession(string apiKey) {
        SessionOpen = true;
        SessionsStarted++;
        Debug.Log("Analytics: session " + SessionsStarted + " started");
    }

    public void onEndSession() {
        SessionOpen = false;
        Debug.Log("Analytics: session ended");
    }
}

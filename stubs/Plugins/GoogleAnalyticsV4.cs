// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV4, EventHitBuilder): prints and logs the hits it is asked to send.
using UnityEngine;

public class EventHitBuilder
{
    internal string category = "", action = "";

    public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    public static GoogleAnalyticsV4 getInstance() => instance;

    // One instance lives across scene loads; a later copy removes itself.
    void Awake()
    {
        if (instance != null) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LogScreen(string title) => Debug.Log("GoogleAnalytics screen: " + title);

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        Debug.Log("GoogleAnalytics event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);

    public void LogEvent(EventHitBuilder builder) => LogEvent(builder.category, builder.action, "", 0);
}

// Stand-in for the analytics service: each event is printed with its three values.
using UnityEngine;

public static class CustomAnalytics {
    public static void logLevelStarted(string mode, string type, string level) {
        Debug.Log("Analytics: level started " + mode + " " + type + " " + level);
    }

    public static void logLevelFailed(string mode, string type, string level) {
        Debug.Log("Analytics: level failed " + mode + " " + type + " " + level);
    }

    public static void logLevelCompleted(string mode, string type, string level) {
        Debug.Log("Analytics: level completed " + mode + " " + type + " " + level);
    }
}

// Stand-in for the GoogleAnalyticsV4 analytics SDK: each hit prints a line and is sent nowhere.
using UnityEngine;

public class GoogleAnalyticsV4 {
  public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

  public void LogScreen(string title) {
    Debug.Log("Analytics screen: " + title);
  }

  public void LogEvent(string category, string action, string label, long value) {
    Debug.Log("Analytics event: " + category + ", " + action + ", " + label + ", " + value);
  }
}

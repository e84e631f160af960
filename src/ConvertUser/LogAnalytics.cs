/*
 * Logs a screen view named "ConvertUser." plus screenName each time the object becomes enabled.
 */
using UnityEngine;

namespace ConvertUser {
  public class LogAnalytics : MonoBehaviour {
    public string screenName = "UNDEFINED"; // e.g. forgot_password

    void OnEnable() {
      GoogleAnalyticsV4.instance.LogScreen("ConvertUser." + screenName);
    }
  }
}

// Stand-in for the Chartboost ad SDK: shows no ad; each show prints a line, more apps are on offer and no view stays visible.
using UnityEngine;

namespace ChartboostSDK {
  public enum CBLocation { LevelComplete, HomeScreen }

  public static class Chartboost {
    public static bool isAnyViewVisible() {
      return false;
    }

    public static bool hasMoreApps(CBLocation location) {
      return true;
    }

    public static void showInterstitial(CBLocation location) {
      Debug.Log("Chartboost: interstitial at " + location);
    }

    public static void showMoreApps(CBLocation location) {
      Debug.Log("Chartboost: more apps at " + location);
    }
  }
}

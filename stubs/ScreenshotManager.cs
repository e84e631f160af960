// Stand-in for the ScreenshotManager plug-in that saves screenshots to the device's gallery: it saves none.
public static class ScreenshotManager {
  public static event System.Action<string> ScreenshotFinishedSaving;
}

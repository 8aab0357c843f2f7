// Stand-in for the Batch SDK (push notifications and analytics): starting it records the API key.
namespace BatchSDK {
  public static class Batch {
    public static string apiKey;
    public static bool started;

    public static void start(string key) {
      apiKey = key;
      started = true;
      UnityEngine.Debug.Log("[Batch] started");
    }
  }
}

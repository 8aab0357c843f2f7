using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame {
  public static class BatchSupport {
    /// <summary>Starts the Batch SDK with the game's key.</summary>
    public static void init(BatchCfg cfg) {
      if (Log.isDebug) Log.rdebug("Starting Batch: " + cfg);
      BatchSDK.Batch.start(cfg.apiKey);
    }
  }
}

using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Retry {
  /// <summary>
  /// Runs an action up to a number of tries: each reported failure runs it again after a delay,
  /// until the tries run out; then the final failure's message goes to onFailure.
  /// </summary>
  public class Retry<A> {
    readonly int tries;
    readonly float delaySeconds;
    readonly Act action;
    readonly Act<A> onFailure;
    int tried;

    public Retry(int tries, float delaySeconds, Act action, Act<A> onFailure) {
      this.tries = tries;
      this.delaySeconds = delaySeconds;
      this.action = action;
      this.onFailure = onFailure;
    }

    public void start() {
      tried = 1;
      action();
    }

    /// <summary>The message is only made when the tries have run out.</summary>
    public void failure(Fn<A> messageGen) {
      if (tried >= tries) {
        onFailure(messageGen());
        return;
      }
      tried++;
      ASync.WithDelay(delaySeconds, () => action());
    }
  }
}

using AndroidJava;
using com.beltelor.LORVARELLib.Android;
using UnityEngine;
using Xunit;

namespace Tests.Lib {
  public class AndroidTest {
    [Fact]
    public void activityAnswersThroughJavaCalls() {
      Player.reset();
      UnityPlayer.currentActivity.versionName = "2.4.1";
      Assert.Equal("2.4.1", AndroidActivity.versionName);

      var ran = false;
      AndroidActivity.runOnUI(() => ran = true);
      Assert.True(ran);
      Player.reset();
    }
  }
}

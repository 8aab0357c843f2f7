// Stand-in for the Google Play licensing service behind LVL: ILicensingService (bound through the
// activity's bindService), ILicensingService$Stub.asInterface and the ResultListener that hands the
// answer to the C# listener. It refuses every check with NOT_LICENSED; it holds no key to sign with.
using System;
using UnityEngine;

namespace AndroidJava {
  [JavaClass("com.android.vending.licensing.ILicensingService")]
  public class LicensingService {
    public const string ACTION = "com.android.vending.licensing.ILicensingService";
    public const int NOT_LICENSED = 0x1;

    public void checkLicense(long nonce, string packageName, ResultListener listener) {
      var signedData = $"{NOT_LICENSED}|{nonce}|{packageName}|{UnityPlayer.currentActivity.versionCode}||" +
        DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
      listener.verifyLicense(NOT_LICENSED, signedData, "");
    }
  }

  [JavaClass("com.google.android.vending.licensing.ILicensingService$Stub")]
  public static class LicensingServiceStub {
    public static LicensingService asInterface(LicensingService binder) => binder;
  }

  [JavaClass("com.google.android.vending.licensing.ResultListener")]
  public class ResultListener {
    readonly AndroidJavaProxy listener;
    public ResultListener(AndroidJavaProxy listener) { this.listener = listener; }

    public void verifyLicense(int responseCode, string signedData, string signature) {
      Java.callback(listener, "verifyLicense", responseCode, signedData, signature);
    }
  }
}

/*
 * Checks the app's license through Android's licensing service, bound from Unity. The static
 * constructor reads BIND_AUTO_CREATE from the Java Context class and records the package name and
 * version code. It then binds a ServiceConnection proxy, whose reactive service value is set on
 * the main thread when the service connects or disconnects. check calls the service at once if it
 * is bound; otherwise it waits for the service to appear. Both paths return a future of a
 * Response. The ResultListener proxy receives the service's verifyLicense callback and completes
 * its future on the main thread, or fails it with an error once the timeout passes.
 */
using System;
using System.Security.Cryptography;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Threads;
using UnityEngine;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Android
{
  public static class LVLService
  {
    // https://android.googlesource.com/platform/frameworks/base/+/android-4.4.2_r1/core/java/android/content/Context.java
    private static readonly int BIND_AUTO_CREATE;

    private static readonly IRxVal<Option<AndroidJavaObject>> lvlService;
    private static readonly string packageName;
    private static readonly string versionCode;

    static LVLService()
    {
      // Read from the Java class at runtime instead of being written as a constant.
      BIND_AUTO_CREATE = Droid.javaClass("android.content.Context").GetStatic<int>("BIND_AUTO_CREATE");
      try {
        var activity = AndroidActivity.activity;
        packageName = AndroidActivity.packageName;
        versionCode = AndroidActivity.versionCode.ToString();
        Log.rdebug("Binding to LVL service.");
        var connection = new ServiceConnection();
        Droid.c<bool>(activity, "bindService", 
          Droid.intent("com.android.vending.licensing.ILicensingService"),
          connection, BIND_AUTO_CREATE
        );
        // The service value starts empty and is filled in once onServiceConnected runs.
        lvlService = connection.service;
      }
      catch (Exception e) {
        Log.error("Error while initializing LVL: " + e);
      }
    }

    /// <summary>
    /// Combines the service reply (response code, signed data and signature) with the request nonce
    /// and this app's package name and version code.
    /// </summary>
    public struct Response
    {
      public readonly int responseCode;
      public readonly long nonce;
      public readonly string packageName;
      public readonly string versionCode;
      public readonly string signedData;
      public readonly string signature;

      public Response(int responseCode, long nonce, string packageName, string versionCode, string signedData, string signature)
      {
        this.responseCode = responseCode;
        this.nonce = nonce;
        this.packageName = packageName;
        this.versionCode = versionCode;
        this.signedData = signedData;
        this.signature = signature;
      }

      public override string ToString()
      {
        return
          $"responseCode: {responseCode}, nonce: {nonce}, packageName: {packageName}, " +
          $"versionCode: {versionCode}, signedData: {signedData}, signature: {signature}";
      }
    }

    public class ServiceConnection : AndroidJavaProxy
    {
      readonly IRxRef<Option<AndroidJavaObject>> _service = RxRef.a(F.none<AndroidJavaObject>());
      public IRxVal<Option<AndroidJavaObject>> service {
        get { return _service; }
      }

      public ServiceConnection() : base("android.content.ServiceConnection") { }

      public void onServiceConnected(AndroidJavaObject name, AndroidJavaObject service) {
        // Both callbacks lock on the same ref. The value itself is assigned later through
        // OnMainThread.run, so subscribers see the updates there.
        lock (_service) {
          if (Log.isDebug) Log.rdebug($"ServiceConnection connected: {name}");
          // Stub.asInterface turns the raw binder into the interface object that checkLicense is
          // called on.
          var asInterface = Droid.csjo(
            Droid.javaClass("com.google.android.vending.licensing.ILicensingService$Stub"),
            "asInterface", service
          );

          OnMainThread.run(() => _service.value = F.some(asInterface));
        }
      }

      public void onServiceDisconnected(AndroidJavaObject name) {
        lock (_service) {
          if (Log.isDebug) Log.rdebug($"ServiceConnection disconnected: {name}");
          OnMainThread.run(() => _service.value = F.none<AndroidJavaObject>());
        }
      }

      /// <summary>
      /// Lets Java-side hashCode calls on the proxy be answered with the C# hash code.
      /// </summary>
      public int hashCode() { return GetHashCode(); }
    }

    /// <summary>
    /// How AndroidJavaProxy maps arguments:
    /// 
    /// int => integer
    /// long => long
    /// boolean => boolean
    /// byte => byte
    /// short => short
    /// char => char
    /// float => float
    /// double => double
    /// AndroiJavaObject or derived => corresponding Java class
    /// string => string
    /// AndroidJavaRunnable => Runnable
    /// all the other types => as array of Java objects
    /// 
    /// So this ResultListener is bound to expect objects int, String, String
    /// for ILicenseResultListener.verifyLicense method
    /// </summary>
    public class ResultListener : AndroidJavaProxy
    {
      private readonly FutureImpl<Response> _response;
      public Future<Response> response { get => _response; }
      
      private readonly long nonce;
      public ResultListener(long nonce, float timeoutS) : 
        base("com.google.android.vending.licensing.ILicenseResultListener")
      {
        this.nonce = nonce;
        _response = new FutureImpl<Response>(debugName: "[LVLService.ResultListener]");
        // Whichever comes first wins, the delayed error or the success from verifyLicense, because
        // both use tryComplete.
        ASync.WithDelay(timeoutS, () => _response.tryCompleteError(
          new IllegalStateException($"Timed out after {timeoutS} seconds.")
        ));
      }

      public void verifyLicense(int responseCode, string signedData, string signature) {
        // packageName and versionCode are the static fields recorded when the service was bound.
        OnMainThread.run(() => _response.tryCompleteSuccess(new Response(
          responseCode, nonce, packageName, versionCode, signedData, signature
        )));
      }
    }

    public static Future<Response> check(float timeoutS) {
      // Runs before any work that posts results back through OnMainThread.run.
      OnMainThread.init();
      // An empty service value means the service is not bound yet; in that case the one timeout
      // covers both the wait and the check.
      return lvlService.value.fold(() => noServiceYet(timeoutS), s => check(s, timeoutS));
    }

    private static Future<Response> check(AndroidJavaObject service, float timeoutS) {
      Log.rdebug("Checking with LVL service");
      long nonce;
      // Four random bytes are read as a signed 32-bit int and widened to long, so the nonce lies
      // in -2,147,483,648..2,147,483,647.
      using (var rng = new RNGCryptoServiceProvider()) {
        var nonceBytes = new byte[4];
        rng.GetBytes(nonceBytes);
        nonce = BitConverter.ToInt32(nonceBytes, 0);
      }
      var listener = new ResultListener(nonce, timeoutS);
      var callback = Droid.javaObject("com.google.android.vending.licensing.ResultListener", listener);

      var future = new FutureImpl<Response>(debugName: "[LVLService.check]");
      // The listener's outcome, a success or a timeout error, is passed on to the returned future;
      // if checkLicense throws, the future fails with that exception instead.
      listener.response.onComplete(future.complete);

      try {
        service.Call("checkLicense", nonce, packageName, callback);
      }
      catch (Exception e) {
        future.completeError(e);
      }
      return future;
    }

    private static Future<Response> noServiceYet(float timeoutS) {
      if (Log.isDebug) Log.rdebug($"Waiting for LVL service for {timeoutS}");
      var startTime = DateTime.Now;
      var future = new FutureImpl<Response>(debugName: "[LVLService.noServiceYet]");
      ISubscription subscription = null;
      subscription = lvlService.subscribe(opt => opt.each(service => {
        if (Log.isDebug) Log.rdebug($"LVL service appeared @ {DateTime.Now}");
        // Example: with timeoutS 10 and the service appearing after 3.5 s, the check itself gets
        // 6.5 s.
        var spentTime = (float) (DateTime.Now - startTime).TotalSeconds;
        check(service, timeoutS - spentTime).onComplete(t => {
          subscription.unsubscribe();
          future.tryComplete(t);
        });
      }));

      // Fails the future only if it is still pending; a finished check has already completed it,
      // so tryCompleteError leaves it as it is.
      ASync.WithDelay(timeoutS, () => {
        subscription.unsubscribe();
        future.tryCompleteError(
          new TimeoutException(
          "Couldn't get a hold of LVL service within " + timeoutS + " seconds"
          )
        );
      });
      return future;
    }
  }
}

using System;
using System.Security.Cryptography;
using System.Text;
using com.beltelor.LORVARELLib.Concurrent;

namespace com.beltelor.LORVARELGame.Android {
  /// <summary>
  /// Checks the licence with LVLService and accepts only a licensed answer whose signed data
  /// verifies against the public key and matches the request.
  /// </summary>
  public static class LVLChecker {
    public const int LICENSED = 0x0, NOT_LICENSED = 0x1, LICENSED_OLD_KEY = 0x2;

    public static Future<LVLService.Response> check(float timeoutS, string publicKey) {
      return LVLService.check(timeoutS).map(response => verify(response, publicKey), "[LVLChecker.check]");
    }

    /// <summary>Throws unless the response proves a licence.</summary>
    public static LVLService.Response verify(LVLService.Response response, string publicKey) {
      if (response.responseCode != LICENSED && response.responseCode != LICENSED_OLD_KEY)
        throw new Exception("Not licensed: " + response);
      using (var rsa = RSA.Create()) {
        int read;
        rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out read);
        var valid = rsa.VerifyData(
          Encoding.UTF8.GetBytes(response.signedData), Convert.FromBase64String(response.signature),
          HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1
        );
        if (!valid) throw new Exception("Signature verification failed: " + response);
      }
      // Signed data: responseCode|nonce|packageName|versionCode|userId|timestamp
      var fields = response.signedData.Split(':')[0].Split('|');
      if (
        fields.Length < 6 || fields[0] != response.responseCode.ToString() || fields[1] != response.nonce.ToString() ||
        fields[2] != response.packageName || fields[3] != response.versionCode
      )
        throw new Exception("Signed data does not match the request: " + response);
      return response;
    }
  }
}

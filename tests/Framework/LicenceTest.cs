/*
 * Covers the licence check: unlicensed mode turning ads on after a refusal, and a licensed answer
 * rejected because its signature does not match the key.
 */
using System;
using System.Security.Cryptography;
using com.beltelor.LORVARELGame.Android;
using Xunit;

namespace Tests.Framework {
  public class LicenceTest {
    [Fact]
    public void unlicensedModeShowsAdsWhenTheLicenceIsRefused() {
      using (var h = new Harness(c => {
        c["ads"]["enabled-when"]["value"] = "unlicensed";
        // A long timeout, so a timeout cannot decide this test.
        c["ads"]["enabled-when"]["unlicensed"]["license-check-timeout-s"] = 1000;
      })) {
        var game = h.start();
        Assert.IsType<LorvarelAdsImpl>(Harness.await(game.ads).value.get);
        Assert.True(game.adsShown);
      }
    }

    [Fact]
    public void aLicensedAnswerWhoseSignatureDoesNotVerifyFails() {
      // A modulus of random bytes: nobody holds its private key.
      var modulus = RandomNumberGenerator.GetBytes(256);
      // The top bit makes it a full 2048-bit number and the low bit makes it odd, as an RSA
      // modulus is; the bytes 1,0,1 below are the exponent 65537.
      modulus[0] |= 0x80;
      modulus[255] |= 1;
      string publicKey;
      using (var rsa = RSA.Create()) {
        rsa.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = new byte[] { 1, 0, 1 } });
        publicKey = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
      }
      // The signature is 256 random bytes.
      var response = new LVLService.Response(
        LVLChecker.LICENSED, 42, "com.example.game", "1", "0|42|com.example.game|1||1700000000000",
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(256))
      );
      var e = Assert.Throws<Exception>(() => LVLChecker.verify(response, publicKey));
      Assert.StartsWith("Signature verification failed", e.Message);
    }
  }
}

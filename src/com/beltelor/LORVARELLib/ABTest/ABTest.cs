using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;

namespace com.beltelor.LORVARELLib.ABTest {
  public class ABTestVariant {
    public readonly string name;
    public readonly float weight;

    public ABTestVariant(string name, float weight) {
      this.name = name;
      this.weight = weight;
    }

    public override string ToString() { return $"ABTestVariant[{name}, weight={weight}]"; }
  }

  /// <summary>
  /// Variants with weights, read from the test's config as "variants": [{"name", "weight"}...].
  /// A client id always gets the same variant of a test; clients spread by the weights.
  /// </summary>
  public class ABTest {
    public readonly string name;
    readonly List<ABTestVariant> variants;

    public ABTest(string name, List<ABTestVariant> variants) {
      this.name = name;
      this.variants = variants;
    }

    public static ABTest fromConfig(string name, IConfig cfg) {
      return new ABTest(
        name,
        cfg.getSubConfigList("variants").Select(v => new ABTestVariant(v.getString("name"), v.getFloat("weight"))).ToList()
      );
    }

    public ABTestVariant getAssignedVariant(string clientId) {
      return variants.pickByWeight(v => v.weight, hashFraction(name + "|" + clientId)).get;
    }

    /// <summary>A fraction in [0, 1) that depends only on the text.</summary>
    static double hashFraction(string text) {
      using (var sha = SHA256.Create()) {
        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
        return BitConverter.ToUInt32(hash, 0) / (uint.MaxValue + 1.0);
      }
    }
  }
}

using System;
using System.Text;

namespace com.beltelor.LORVARELLib.Utilities {
  /// <summary> Support class to encode and decode Base 36 strings. </summary>
  public class Base36 {
    private const string Clist = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    static readonly char[] Clistarr = Clist.ToCharArray();

    /// <summary> Decode a Base 36 string into a long (Int64) </summary>
    /// <param name="inputString"> Base 36 input string. </param>
    /// <returns> The output number. </returns>
    public static long Decode(string inputString) {
      long res = 0;
      var cnt = 0;
      // Walks from the last character, so cnt is the place-value power. For example, "1Z" = 1*36 +
      // 35 = 71.
      for (var i = inputString.Length - 1; i >= 0; --i) {
        var tmp = inputString[i];
        // Lowercase is accepted, so "1z" decodes the same as "1Z".
        if (char.IsLower(tmp)) tmp = char.ToUpper(tmp);
        var idx = Clist.IndexOf(tmp);
        if(idx > -1) res += (long)(idx * Math.Pow(Clist.Length, cnt));
        else return -1;
        ++cnt;
      }
      return res;
    }

    /// <summary> Encode a Base 36 string from an unsigned long (UInt64). </summary>
    /// <param name="inputNumber">Number to encode.</param>
    /// <returns>Base 36 encoded string.</returns>
    public static string Encode(ulong inputNumber) {
      var sb = new StringBuilder();
      // Uses do-while so that 0 encodes as "0" rather than an empty string.
      do {
        sb.Append(Clistarr[inputNumber % (ulong) Clist.Length]);
        inputNumber /= (ulong) Clist.Length;
      } while (inputNumber != 0);
      // Digits are produced least significant first, hence the reverse. For example, 71 gives
      // "Z1", reversed to "1Z".
      return Reverse(sb.ToString());
    }

    /// <summary> Reverse a string. </summary>
    /// <param name="s">String to reverse.</param>
    /// <returns>The reversed string.</returns>
    public static string Reverse( string s ) {
      var charArray = s.ToCharArray();
      Array.Reverse( charArray );
      return new string( charArray );
    }
  }
}

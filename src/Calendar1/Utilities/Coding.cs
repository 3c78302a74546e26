/*
 * Converts a MAC address string into a 64-bit number and derives a machine key from it by adding a
 * fixed tick count. EncodeKey reorders the eight bytes of a key using the KeyKey index table.
 */
using System;

namespace Calendar1.Utilities
{
  public class Coding
  {
    // Hex #   Binary   Decimal
    //   FF   11111111    255
    //   F0   11110000    240
    //   0F   00001111     15
    //   00   00000000      0

    static private byte[] KeyKey = { 0, 1, 2, 3, 4, 5, 6, 7 };
    //
    //
    //---------------------------------------------------------------------------
    public static ulong MacAddrStrToULong(string pMacAdrStr)
    {
      // Stays 0 if any exception occurs, e.g. a null input.
      ulong nRes = 0;
      try
      {
        byte[] bArray = new byte[8];
        for (int i = 0; i < bArray.Length; i++) bArray[i] = 0;
        string[] hexArray = pMacAdrStr.Split(new char[] { ':', '.', ',' });
        int j = 0;
        // Groups are read from last to first into bytes 0 upward, so on a little-endian machine
        // the last group becomes the least significant byte; e.g. "01:02" yields 0x0102, or 258.
        for (int i = hexArray.Length - 1; i >= 0; i--)
        {
          // A group that fails to parse as hex leaves its byte at 0, since TryParse writes 0 on
          // failure. More than eight groups throws on the ninth, and the method returns 0.
          byte.TryParse(hexArray[i], System.Globalization.NumberStyles.HexNumber, null, out bArray[j]);
          j++;
        }
        nRes = BitConverter.ToUInt64(bArray, 0);
      }
      catch (Exception)
      {
      }
      return nRes;
    }
    //
    //
    //---------------------------------------------------------------------------
    public static string CreateKey()
    {
        // The "#,##0" format inserts the current culture's group separators.
        return CreateKeyULong().ToString("#,##0");
    }
    //
    //
    //---------------------------------------------------------------------------
    public static UInt64 CreateKeyULong()
    {
        string sMacAddress = PrivoVan.Util.GetMacAddress();
        UInt64 ui64MacAddr = (Coding.MacAddrStrToULong(sMacAddress));
        // The addition runs in the default unchecked context, so a sum above the ulong range wraps
        // silently.
        ui64MacAddr = ui64MacAddr + (ulong)new DateTime(60, 11, 10).Ticks;
        return ui64MacAddr;
    }
    //
    //
    //---------------------------------------------------------------------------
    public static ulong EncodeKey(ulong pKey)
    {
      byte[] btArray = BitConverter.GetBytes(pKey);
      byte[] btNewArray = new byte[btArray.Length];
      for (int i = 0; i < btArray.Length; i++)
      {
        // Output byte i is taken from input byte KeyKey[i].
        btNewArray[i] = btArray[KeyKey[i]];
      }
      return BitConverter.ToUInt64(btNewArray, 0);
    }
  }
}

/*
 * Turns a string into a zero-terminated byte array for native calls, keeping the low 8 bits of
 * each character.
 */
using System;


namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{
  public sealed class SLUniCodeToAsciiConverter
  {      
    public static byte[] Char(string text)
    {
      int length = text.Length;
      byte[] result = new byte[length + 1];

      for (int i = 0; i < length; i++)
        result[i] = (byte)text[i];
      result[length] = 0;

      return result;
    }
  }
}

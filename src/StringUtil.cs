/*
 * Converts between hex text and byte arrays. One parser reads a whole string two digits at a time,
 * another reads one byte per array entry, and the formatter writes uppercase pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CommonUtil;

public static class StringUtil
{
  
    public static byte[] HexStringToByteArray(string hex)
    {
        if (string.IsNullOrWhiteSpace(hex))
        {
            return Array.Empty<byte>();
        }

        // Only spaces are removed, so "0A 1f" becomes "0A1f" and yields {10, 31}; tabs or other
        // separators stay in the string.
        hex = hex.Replace(" ", string.Empty);

        if (hex.Length % 2 != 0)
        {
            throw new ArgumentException("The length of the hexadecimal string must be an even number.");
        }
        
        var bytes = new byte[hex.Length / 2];
        for (int i = 0; i < hex.Length; i += 2)
        {
            // Each pair is parsed in base 16, in either case; a pair that is not hex throws
            // FormatException.
            bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
        }

        return bytes;
    }
    
    /// <summary>
    /// Each entry becomes one byte and may carry a 0x or 0X prefix: {"0x1F", "ff", " "} gives {31,
    /// 255}, with the blank entry skipped. "100" throws OverflowException.
    /// </summary>
    public static byte[] HexStringToByteArray(string[] hexStrings)
    {
        List<byte> bytes = [];
       
        for (int j = 0; j < hexStrings.Length; j++)
        {
            string hex = hexStrings[j];
            if (hex.ToLower().StartsWith("0x"))
            {
                hex = hex.Substring(2);
            }
            if (!string.IsNullOrWhiteSpace(hex))
            {
                bytes.Add(Convert.ToByte(hex, 16));
            }
            
            
        }

        return bytes.ToArray();
    }
    
    /// <summary>
    /// Uppercase, two digits per byte. A delimiter goes only between bytes, so {1, 171} with " "
    /// gives "01 AB". A null or empty delimiter is ignored.
    /// </summary>
    public static string ByteArrayToHexString(byte[] bytes,string delimiter=null)
    {
        if (bytes == null || bytes.Length == 0)
        {
            return string.Empty;
        }

        var hex = new StringBuilder();

        for (var i = 0; i < bytes.Length; i++)
        {
            hex.Append(bytes[i].ToString("X2"));
            if (!string.IsNullOrEmpty(delimiter) && i < bytes.Length - 1)
            {
                hex.Append(delimiter);
            }
        }

        return hex.ToString();
    }
}

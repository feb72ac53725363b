/*
 * Static helpers used across the program. They cover conversions between strings, byte arrays and
 * hex or decimal text, a one-byte additive checksum, input filtering for numeric text boxes, XML
 * escaping and a WMI lookup of disk serial numbers. The class keeps no state. Each method works
 * only on its arguments, except FindSerNum, which also reads a resource string and may append to a
 * config log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Management;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Miviro.SiriusConfig.Properties;

namespace Miviro.SiriusConfig
  {
  public static class Shared
    {
    public static byte[] StrToByteArray(this string str)
      {
      if (string.IsNullOrEmpty(str))
        return new byte[] { };

      // UTF-8 turns each non-ASCII character into several bytes, while ToStringFromArray decodes
      // as ASCII, where every byte above 0x7F becomes '?'.
      var encoding = new UTF8Encoding();
      return encoding.GetBytes(str);
      }

    public static string ToStringFromArray(this IEnumerable<byte> array)
      {
      return Encoding.ASCII.GetString(array.ToArray());
      }

    public static string ReplaceNonPrintableCharacters(this string s, string replaceWith="")
      {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < s.Length; i++)
        {
        char ch = s[i];
        // Only control characters below 0x20 are replaced; DEL (0x7F) and everything above it are
        // kept.
        if (ch < 0x20)   // musí být větší jak '31'
          sb.Append(replaceWith);
        else
          sb.Append(ch);
        }
      return sb.ToString();
      }

    public static string RemoveDiacritics(string s)
      {
      if (string.IsNullOrEmpty(s))
        return string.Empty;

      // Form D splits an accented letter into its base letter and a combining mark, so "é" becomes
      // "e" plus U+0301, and dropping the mark leaves "e". The result is not recomposed.
      string normalizedString = s.Normalize(NormalizationForm.FormD);
      StringBuilder stringBuilder = new StringBuilder();

      for (int i = 0; i < normalizedString.Length; i++)
        {
        if (CharUnicodeInfo.GetUnicodeCategory(normalizedString[i]) != UnicodeCategory.NonSpacingMark)
          stringBuilder.Append(normalizedString[i]);
        }

      return stringBuilder.ToString();
      }

    public static bool IsNonPrintableCharOrCharWithDiacrt(this string s)
      {
      for (int i = 0; i < s.Length; i++)
        {
        char ch = s[i];
        // The second test catches every character beyond printable ASCII, accented letters
        // included, so the result is true both for "é" and for a tab.
        if ((byte)ch < 0x20 ||    // musí být větší jak '31'
           ch > 0x7e)             // musí být menší jak '127'
          return true;
        }
      return false;
      }


    public static byte FromHexStringToByte(this string text)
      {
      if (text.Length == 0)
        return 0;

      // An odd-length string gets a leading zero, so "A" becomes "0A", which is 10. Anything
      // longer than two digits after padding, such as "1FF", returns 0 instead of throwing.
      if (text.Length % 2 != 0)
        text = text.Insert(0, "0");

      if (text.Length == 2)
        return byte.Parse(text, NumberStyles.HexNumber);

      return 0;
      }

    public static byte[] CombineArray(params byte[][] arrays)
      {
      // The result is sized to the total length up front, and the arrays are copied back to back
      // in argument order.
      byte[] rv = new byte[arrays.Sum(a => a.Length)];
      int offset = 0;
      foreach (byte[] array in arrays)
        {
        System.Buffer.BlockCopy(array, 0, rv, offset, array.Length);
        offset += array.Length;
        }
      return rv;
      }

    public static byte CRCByIndex(byte[] data, int index, int maxIndex = 0)
      {
      byte crc = 0;
      if (data != null && data.Length != 0)
        {
        // A maxIndex of 0, or one past the end, means "up to the last byte". The sum wraps modulo
        // 256: bytes 1, 2 and 255 from index 0 add up to 258, which is stored as 2.
        if (maxIndex == 0 || maxIndex >= data.Length)
          maxIndex = data.Length - 1;

        for (int i = index; i <= maxIndex; i++)
          crc += data[i];
        }
      return crc;
      }


    public static byte LoBYTE(ushort input)
      {
      // 0x1234 gives 0x34, and LoUInt16 likewise turns 0x12345678 into 0x5678.
      return (byte)(input & 0x00FF);
      }

    public static ushort LoUInt16(uint input)
      {
      return (ushort)(input & 0x0000FFFF);
      }



    public static string ConvertToCharFromByteArray(byte[] data)
      {
      string res = string.Empty;

      for (int i = 0; i < data.Length; i++)
        {
        // Each byte becomes the char with the same code (0–255). Zero bytes are skipped wherever
        // they occur, not only at the end.
        char ch = Convert.ToChar(data[i]);
        if (ch != 0x00)
          res += ch;
        }
      return res;
      }


    public static string ConvertToDecFromByteArray(byte[] data, bool isIP)
      {
      string res = string.Empty;
      for (int i = 0; i < data.Length; i++)
        {
        res += Convert.ToInt32(data[i]);
        if (isIP)
          if (data.Length == 4 && i < 3)
            res += ".";
        }
      return res;
      }

    public static string HexToBinary(string hexvalue)
      {
      // Hex "A" gives "1010". No padding is added, so "1" gives "1".
      return Convert.ToString(Convert.ToInt32(hexvalue, 16), 2);
      }


    public static string ByteToHexString(byte[] b)
      {
      // BitConverter joins upper-case pairs with dashes, such as "0A-FF", and removing the dashes
      // gives "0AFF".
      return BitConverter.ToString(b).Replace("-", "");
      }

    public static byte[] HexNumStringToByteArray(string hex)
      {
      int NumberChars = hex.Length;
      // Each pair of hex digits becomes one byte, so "0A1F" gives {0x0A, 0x1F}.
      byte[] bytes = new byte[NumberChars / 2];
      for (int i = 0; i < NumberChars; i += 2)
        bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);

      return bytes;
      }

    public static string ByteArrayToString(byte[] ba)
      {
      StringBuilder hex = new StringBuilder(ba.Length * 2);
      foreach (byte b in ba)
        {
        // Every byte is followed by a space, the last one included, so {0x0A, 0xFF} gives "0a ff
        // ".
        hex.AppendFormat("{0:x2} ", b);
        }
      return hex.ToString();
      }

    public static string ByteArrayToStringWithoutSpaces(byte[] ba)
      {
      StringBuilder hex = new StringBuilder(ba.Length * 2);
      foreach (byte b in ba)
        {
        hex.AppendFormat("{0:x2}", b);
        }
      return hex.ToString();
      }

    public static bool IsValidCode(string code)
      {
      // Returns true only if the code holds nothing but digits and capital A. An empty string also
      // passes, because nothing in it matches.
      Regex r = new Regex("[^0-9A]+");
      return !r.IsMatch(code);
      }

    public static bool IsValidCodeHex(string code)
      {
      // Lower-case hex letters are rejected here.
      Regex r = new Regex("[^0-9A-F]+");  // A-F přidáno proto, aby zakazalo zadávat extended kódy
      return !r.IsMatch(code);
      }

    public static byte[] SubArray(byte[] buffer, int start, int length)
      {
      byte[] outbuf = new byte[length];
      Array.Copy(buffer, start, outbuf, 0, length);
      return outbuf;
      }

    public static bool isExistCharInString(string str, char ch)
      {
      return !(str.IndexOf(ch) == -1);
      }


    public static void PreviewTextInput(TextBox obj, string regexStr, bool acceptHex, int maxLength, int minValue, int maxValue, TextCompositionEventArgs e)
      {


      // Setting e.Handled to true discards the typed text, so each early return rejects the
      // keystroke; input at or past maxLength is refused outright.
      if (((TextBox)e.Source).SelectionStart >= maxLength)
        {
        e.Handled = true;
        return;
        }

      if (e.Text == " ")      // zakázání mezer
        {
        e.Handled = true;
        return;
        }

      // regexStr describes forbidden input, and any match in the typed text rejects it.
      Regex r = new Regex(regexStr);

      if (r.IsMatch(e.Text))
        {
        e.Handled = true;
        return;
        }

      int num;

      string selectedText = obj.SelectedText;
      string text;

      if (!string.IsNullOrEmpty(selectedText))
        {
        // Only the selection itself is replaced, not other occurrences of the same text.
        text = obj.Text.Remove(obj.SelectionStart, obj.SelectionLength).Insert(obj.SelectionStart, e.Text);
        }
      else
        {
        text = obj.Text.Insert(obj.CaretIndex, e.Text);
        }

      if (text.Length > maxLength)
        {
        e.Handled = true;
        return;
        }

      if (acceptHex)
        {
        // In hex mode the whole resulting text is parsed as hex, so "FF" is compared with the
        // limits as 255.
        if (int.TryParse(text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out num))
          {
          // A value below minValue is rejected only once the text reaches maxLength, so a partial
          // entry can still grow. With min 10, max 99 and length 2, typing "5" and then "0" gives
          // 50, which is accepted, but "0" followed by "5" gives 5 and is rejected.
          e.Handled = (num < minValue && text.Length == maxLength) || (num > maxValue);
          }
        else
          e.Handled = true;
        }
      else
        {
        if (int.TryParse(text, out num))
          {
          e.Handled = (num < minValue && text.Length == maxLength) || (num > maxValue);
          }
        else
          e.Handled = true;
        }
      }

    public static string ToXmlTagBody(this string str, bool onlyXamlCharacterEntities = false)
      {
      try
        {
        //Speciální znaky použitelné v závislosti na kontextu
        //% 	&#x25; 
        //| 	&#124; 

        if (string.IsNullOrEmpty(str))
          return str;

        //Základní dvojice XML (kompatibilita s XAML, MXML a SVG):
        str = str.Replace("&", "&amp;");
        // Ampersands are escaped first, so the "&" in the entities added afterwards is not escaped
        // a second time.
        str = str.Replace("<", "&lt;");
        str = str.Replace(">", "&gt;");
        str = str.Replace("\"", "&quot;");

        //Základní dvojice XAML:
        str = str.Replace("'", "&#39;");

        //Další dvojice XAML definované v XamlReader.cs:
        if (!onlyXamlCharacterEntities)
          str = str.Replace("^", "&circ;");

        //Další dvojice SVG:
        if (!onlyXamlCharacterEntities)
          str = str.Replace("~", "&tilde;");

        return str;
        }
      catch
        {
        return string.Empty;
        }

      }

    //Určení, jestli se sériové číslo nalézá mezi všemi sériovými čísly v pc
    public static bool FindSerNum(string SerialNumber, bool logSerNum, IConfig conf)
      {
      ManagementObjectSearcher mo = new ManagementObjectSearcher(
        "SELECT" + " " +
        "*" + " " +
        "FROM" + " " +
        "Win32_" + "PhysicalMedia");

      if (mo != null)
        {
        // The property read from each disk is named by this resource string.
        string sn = Properties.Resources.String1;
        // Each physical-media entry is checked in turn. With logSerNum set, every value read up to
        // the first match is appended to conf.Log.
        foreach (ManagementObject wmi_HD in mo.Get())
          {
          if (wmi_HD[sn] != null)
            {
            string s = wmi_HD[sn].ToString().Trim();
            if (logSerNum && conf != null)
              conf.Log += s + "\r\n";

            // The match is exact and case-sensitive after trimming the WMI value; SerialNumber
            // itself is not trimmed.
            if (SerialNumber == s)
              return true;
            }
          }
        }
      return false;
      }
    }
  }

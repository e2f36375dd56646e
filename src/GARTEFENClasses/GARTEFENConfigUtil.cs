/*
 * Holds per-instance settings for the plug-in: an auth key, two message IDs sharing one random
 * suffix, a mode, a size limit and a text encoding. These are plain holders with no checks beyond
 * trimming the key. Beside them sit internal static helpers that share no state and can be called
 * in any order. They cover JSON conversion through DataContractJsonSerializer, sorting a
 * dictionary by value, turning colour text into a brush and finding a named ScrollBar in a visual
 * tree. The rest handle AES encryption of text to and from uppercase hex, stripping tags, and a
 * blocking HTTP text read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TeldaLin.GARTEFENClasses
{
    public class GARTEFENConfigUtil
    {
        private string _AuthKey;
        private string _FirstLocalMessageID;
        private string _SecondLocalMessageID;
        private double _MaxFileSize;

        private Encoding _GARTEFENEncoding;

        private string _GARTEFENCurrentMode;

        /// <summary>
        /// Names the two local messengers of this plug-in: a manager listens under the first and
        /// hands both to its monitor through Properties.
        /// </summary>
        public GARTEFENConfigUtil()
        {
            // Read once so both IDs share one suffix; for example, 48213 gives TeldaLinFirst48213
            // and TeldaLinSecond48213, whereas two reads could give two numbers.
            string szRandom = RandomValue;
            _FirstLocalMessageID = "TeldaLinFirst" + szRandom;
            _SecondLocalMessageID = "TeldaLinSecond" + szRandom;
        }

        public string AuthKey
        {
            get { return _AuthKey; }
            // Leading and trailing whitespace is dropped; assigning null throws
            // NullReferenceException.
            set { _AuthKey = value.Trim(); }
        }

        public string RandomValue
        {
            // Each read builds a new Random seeded from the low 32 bits of the tick count, so
            // reads within one tick return the same number. Next excludes its upper bound, giving
            // five digits from 10000 to 99998.
            get { return new Random((int)DateTime.Now.Ticks).Next(10000, 99999).ToString(); }
        }

        public string FirstLocalMessageID
        {
            get { return _FirstLocalMessageID; }
        }

        public string SecondLocalMessageID
        {
            get { return _SecondLocalMessageID; }
        }

        public string GARTEFENCurrentMode
        {
            get { return _GARTEFENCurrentMode; }
            set { _GARTEFENCurrentMode = value; }
        }

        public double MaxFileSize
        {
            get { return _MaxFileSize; }
            set { _MaxFileSize = value; }
        }

        public Encoding GARTEFENEncoding
        {
            get { return _GARTEFENEncoding; }
            set { _GARTEFENEncoding = value; }
        }

        internal static string ObjectToString<T>(T Object)
        {
            using (var memStream = new MemoryStream())
            {
                // Serializes as the runtime type, not T, so members of a derived class are written
                // too; a null argument fails on GetType.
                var dataContractJsonSerializer = new DataContractJsonSerializer(Object.GetType());
                dataContractJsonSerializer.WriteObject(memStream, Object);
                memStream.Seek(0, SeekOrigin.Begin);
                using (var sr = new StreamReader(memStream))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        internal static T StringToObject<T>(string inputString)
        {
            // The string becomes UTF-16 bytes before parsing, and the result is read as the
            // declared T.
            using (var memStream = new MemoryStream(Encoding.Unicode.GetBytes(inputString)))
            {
                var dataContractJsonSerializer = new DataContractJsonSerializer(typeof(T));
                return (T)dataContractJsonSerializer.ReadObject(memStream);
            }
        }

        internal static Dictionary<string, string> SortByValue(Dictionary<string, string> inputDictionary)
        {
            var list = new List<KeyValuePair<string, string>>(inputDictionary);
            list.Sort(
                delegate(KeyValuePair<string, string> first, KeyValuePair<string, string> second)
                    {
                        // Comparing second to first gives descending order by value, so values b,
                        // a, c come out c, b, a. The comparison is culture-sensitive, and a null
                        // value can make CompareTo throw.
                        return second.Value.CompareTo(first.Value);
                    });

            return list.ToDictionary(pair => pair.Key, pair => pair.Value);

        }

        internal static SolidColorBrush ConvertStringToSolidColorBrush(string colorType)
        {
            if (string.IsNullOrEmpty(colorType))
                return new SolidColorBrush(Colors.Black);

            var color = Colors.Black;

            #region Color checking

            // The pattern is unanchored and needs only six hex digits in a row, so it also matches
            // #AARRGGBB. The length then picks the layout, and a match of any other length leaves
            // the colour black.
            Regex rgxHex = new Regex(@"#([a-fA-F0-9]{6})");
            Match matchHex = rgxHex.Match(colorType);
            if (matchHex.Success)
            {
                // Nine characters are read as #AARRGGBB, so #80FF0000 gives alpha 128, red 255,
                // green 0, blue 0; seven characters are read as #RRGGBB with full alpha.
                if (colorType.Length == 9)
                    color = Color.FromArgb(Convert.ToByte(colorType.Substring(1, 2), 16),
                                           Convert.ToByte(colorType.Substring(3, 2), 16),
                                           Convert.ToByte(colorType.Substring(5, 2), 16),
                                           Convert.ToByte(colorType.Substring(7, 2), 16));
                else if (colorType.Length == 7)
                    color = Color.FromArgb(255,
                                           Convert.ToByte(colorType.Substring(1, 2), 16),
                                           Convert.ToByte(colorType.Substring(3, 2), 16),
                                           Convert.ToByte(colorType.Substring(5, 2), 16));

            }
            else
            {
                // Counts the numbers from 0 to 255 in the text to tell a name (no numbers) from an
                // R,G,B or A,R,G,B list. Any count other than 0, 3 or 4 leaves black.
                var rgb =
                    Regex.Matches(colorType, @"(25[0-5]|2[0-4]\" + @"d|(0|1)\" + @"d{2}|\d{1,2})\" + @"s*,*");

                switch (rgb.Count)
                {
                    case 0:
                        {
                            // Finds a static Colors property whose name equals the text ignoring
                            // case, so red finds Colors.Red.
                            var colorProperties =
                                typeof(Colors).GetProperties(BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).Where(
                                    p => p.Name.Equals(colorType, StringComparison.OrdinalIgnoreCase));

                            try
                            {
                                color = (Color)typeof(Colors).InvokeMember(colorProperties.First().Name, BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Static, null, null, new object[] { });
                            }
                            catch (Exception)
                            {
                                // An unknown name makes First throw InvalidOperationException,
                                // which lands here and yields black.
                                return new SolidColorBrush(Colors.Black);
                            }
                            break;
                        }
                    case 3:
                        {
                            // Byte parsing allows spaces around each part, so 255, 128, 0 becomes
                            // red 255, green 128, blue 0 with alpha 255. A part that is out of
                            // range or not a number makes Convert.ToByte throw, and nothing here
                            // catches it.
                            var rgbValue = colorType.Split(',');
                            color = Color.FromArgb(255, Convert.ToByte(rgbValue[0]),
                                                   Convert.ToByte(rgbValue[1]),
                                                   Convert.ToByte(rgbValue[2]));
                            break;
                        }
                    case 4:
                        {
                            // With four parts the first is alpha, so 128,255,0,0 is
                            // half-transparent red.
                            var rgbValue = colorType.Split(',');
                            color = Color.FromArgb(Convert.ToByte(rgbValue[0]),
                                                   Convert.ToByte(rgbValue[1]),
                                                   Convert.ToByte(rgbValue[2]),
                                                   Convert.ToByte(rgbValue[3]));
                            break;
                        }
                }
            }
            #endregion

            return new SolidColorBrush(color);
        }

        internal static ScrollBar FindScrollBarInVisualTree(DependencyObject parent, string scrollBarName)
        {
            // Walks the tree depth-first, testing each child before descending into it. The first
            // match in that order wins, and null means there is none below parent.
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child != null)
                {
                    // The exact-type test skips subclasses of ScrollBar; a ScrollBar with another
                    // name is still searched below.
                    if (child.GetType() == typeof(ScrollBar))
                    {
                        if (((ScrollBar)child).Name == scrollBarName)
                        {
                            return child as ScrollBar;
                        }
                    }
                }

                var result = (FindScrollBarInVisualTree(child, scrollBarName));

                if (result != null)
                    return result;
            }
            return null;
        }

        internal static string GARTEFENEncrypt_AES(string inputString)
        {
            using (var aes = new AesManaged())
            {

                const string innerKey = "ENCRYPT_PASSWORD_PLACEHOLDER";
                const string innerIK = "ENCRYPT_SALT_PLACEHOLDER";

                // Runs PBKDF2 over a fixed password and salt. The key is taken before the IV from
                // one byte stream, so swapping these calls changes both values.
                var rfc = new Rfc2898DeriveBytes(innerKey, Encoding.Unicode.GetBytes(innerIK));

                // AesManaged defaults to a 256-bit key and 128-bit blocks, so this takes 32 bytes
                // for the key and 16 for the IV.
                aes.Key = rfc.GetBytes(aes.KeySize / 8);
                aes.IV = rfc.GetBytes(aes.BlockSize / 8);
                using (var mem = new MemoryStream())
                {
                    using (
                        var stream = new CryptoStream(mem, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Text is encoded as UTF-16 and padded to whole 16-byte blocks. 5 chars
                        // give 10 bytes, one block and 32 hex chars; 8 chars give 16 bytes plus a
                        // full padding block and 64 hex chars.
                        var inputData = Encoding.Unicode.GetBytes(inputString);
                        while (true)
                        {
                            stream.Write(inputData, 0, inputData.Length);
                            stream.FlushFinalBlock();
                            // This also closes the MemoryStream, but ToArray still returns its
                            // contents afterwards.
                            stream.Close();
                            var result = mem.ToArray();
                            return bytesToHexString(result);
                        }
                    }

                }

            }
        }

        internal static string GARTEFENDecrypt_AES(string inputString)
        {
            using (var aes = new AesManaged())
            {
                const string innerKey = "DECRYPT_PASSWORD_PLACEHOLDER";
                const string innerIK = "DECRYPT_SALT_PLACEHOLDER";

                var rfc = new Rfc2898DeriveBytes(innerKey, Encoding.Unicode.GetBytes(innerIK));

                aes.Key = rfc.GetBytes(aes.KeySize / 8);
                aes.IV = rfc.GetBytes(aes.BlockSize / 8);
                using (var mem = new MemoryStream())
                {
                    using (
                        var stream = new CryptoStream(mem, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        // Expects even-length uppercase hex as bytesToHexString writes it, with
                        // whitespace trimmed first.
                        var inputData = hexStringTobytes(inputString.Trim());
                        while (true)
                        {
                            stream.Write(inputData, 0, inputData.Length);
                            stream.FlushFinalBlock();
                            stream.Close();
                            var result = mem.ToArray();
                            // The plain bytes are read back as UTF-16, matching the encoding the
                            // encrypt side uses for its input.
                            var deString = Encoding.Unicode.GetString(result, 0, result.Length);
                            return deString;
                        }
                    }
                }
            }
        }

        private static string bytesToHexString(byte[] inputBytes)
        {
            var hexString = new char[inputBytes.Length * 2];
            for (var i = 0; i < inputBytes.Length; i++)
            {
                var b = (byte)(inputBytes[i] >> 4);
                // Adding 0x30 maps 0–9 to '0'–'9' and 0x37 maps 10–15 to 'A'–'F', so byte 175
                // becomes "AF".
                hexString[i * 2] = (char)(b > 9 ? b + 0x37 : b + 0x30);
                b = (byte)(inputBytes[i] & 0xF);
                hexString[i * 2 + 1] = (char)(b > 9 ? b + 0x37 : b + 0x30);
            }
            return new string(hexString);
        }

        private static byte[] hexStringTobytes(string hexString)
        {
            var discovered = hexString.Length;
            var bytes = new byte[discovered / 2];
            for (var i = 0; i < discovered; i += 2)
            {
                // Characters up to '@' count as digits and the rest as uppercase letters, so 3F
                // gives 3 and 15, byte 63. A lowercase letter yields more than 15, which can push
                // the sum past 255 so Convert.ToByte throws OverflowException. An odd length reads
                // past the end.
                var firstDigit = hexString[i] <= 64 ? hexString[i] - 48 : hexString[i] - 55;

                var tmpInt = firstDigit << 4;
                var secondDigit = hexString[i + 1] > 64 ? hexString[i + 1] - 55 : hexString[i + 1] - 48;
                tmpInt += secondDigit;
                bytes[i / 2] = Convert.ToByte(tmpInt);
            }
            return bytes;
        }

        internal static string RemoveTags(string s)
        {
            // The result is never longer than the input, so a buffer of the input's length
            // suffices.
            char[] array = new char[s.Length];
            int arrayIndex = 0;
            bool inside = false;

            for (int i = 0; i < s.Length; i++)
            {
                char let = s[i];
                // Both brackets are always dropped, and text after '<' is skipped until the next
                // '>'. So a<b>c gives ac, an unclosed '<' drops the rest, and a stray '>' simply
                // vanishes.
                if (let == '<')
                {
                    inside = true;
                    continue;
                }
                if (let == '>')
                {
                    inside = false;
                    continue;
                }
                if (!inside)
                {
                    array[arrayIndex] = let;
                    arrayIndex++;
                }
            }
            return new string(array, 0, arrayIndex);
        }

        /// <summary>
        /// Reads the text at url (relative to the page or absolute), waiting for the whole reply.
        /// </summary>
        internal static string getTextWithSynchronousWebClient(string url)
        {
            // Uses the client HTTP stack and resolves url against the hosting page's address.
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.Browser.WebRequestCreator.ClientHttp.Create(new Uri(HtmlPage.Document.DocumentUri, url));
            IAsyncResult result = request.BeginGetResponse(null, null);
            // Blocks the calling thread until the request completes; EndGetResponse then throws if
            // the request failed.
            result.AsyncWaitHandle.WaitOne();
            using (System.Net.WebResponse response = request.EndGetResponse(result))
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

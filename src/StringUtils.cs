/*
 * Collects static string helpers that share no state: character stripping, unique and random
 * string generation, XML, HTML and JSON escaping, MD5 hex digests and Triple DES encryption. The
 * encrypt and decrypt overloads all funnel into the byte-array pair, which hashes whatever key
 * bytes it receives with CreateMD5Byte to get a 16-byte key and runs Triple DES in ECB mode; the
 * string forms add Base64 on the ciphertext side. Text and key are converted with one encoding, so
 * decryption needs the key and encoding used for encryption. The alphabet-based random helpers
 * route through GetRandomString with an extra seed of 1.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace RenlaTo
{
    /// <summary>
    /// 字符串处理工具类
    /// </summary>
    public class StringUtils
    {
        # region 替换字符串中危险字符
        /// <summary>
        /// 替换字符串中危险字符
        /// </summary>
        /// <param name="str">旧字符串</param>
        /// <returns>新字符串</returns>
        public static string ReplaceSpecialChar(string str)
        {
            // Removals run in sequence, so earlier ones can create later targets: -=- loses = and
            // becomes --, which the next step removes entirely, leaving an empty string; null
            // input throws.
            str = str.Replace("'", "");
            str = str.Replace("=", "");
            str = str.Replace("--", "");
            str = str.Replace(";", "");
            str = str.Replace("!", "");
            str = str.Replace("%", "");
            str = str.Replace("&", "");
            return str;
        }

        # endregion

        # region 生成唯一字符串
        /// <summary>
        /// 生成唯一字符串
        /// </summary>
        /// <returns></returns>
        public static string GenerateUniqueString()
        {
            // Starts at 1 so the product of the sixteen GUID bytes, each shifted into 1..256 so
            // that no factor is zero, begins neutral.
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                // Long multiplication wraps on overflow in the default unchecked context, so i
                // keeps only the low 64 bits of the product.
                i *= b + 1;
            }

            // Subtracting the current tick count mixes in the clock; {0:x} prints the 64-bit
            // result as lower-case hex without leading zeros, so a negative difference prints as
            // sixteen digits starting with 8 through f.
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        #endregion

        # region 随机生成字符串
        /// <summary>
        /// 随记生成字符串
        /// </summary>
        /// <param name="originalString">原始字符串</param>
        /// <param name="length">长度</param>
        /// <param name="randomNum">随机数种子</param>
        /// <returns></returns>
        public static string GetRandomString(string originalString, int length, int randomNum)
        {
            // An empty source or non-positive length yields an empty string; a null source throws
            // on Length.
            if (originalString.Length <= 0 || length <= 0) return "";
            string resultStr = "";
            // One cryptographic draw in 0..int.MaxValue-1 seeds the whole run.
            int NumSeed = RandomNumberGenerator.GetInt32(int.MaxValue);//字符串使用的种子
            int intRandom = NumSeed;//用来取字符串的随机值
            Random rm;

            for (int i = 0; i < length; i++)
            {
                // Each character gets a fresh Random whose seed combines the start seed,
                // randomNum, the previous index and the position; the int arithmetic wraps on
                // overflow, and Random uses the absolute value of a negative seed.
                rm = new Random((NumSeed + randomNum) * (intRandom + randomNum + i) + i * (randomNum + i));

                // Next(n) returns 0..n-1, so the index always lies inside originalString, and it
                // also feeds the seed of the next iteration.
                intRandom = rm.Next(originalString.Length);

                resultStr += originalString[intRandom];
            }
            return resultStr;
        }

        /// <summary>
        /// 生成随机数字符串
        /// </summary>
        /// <param name="length">字符串长度</param>
        /// <returns>字符串</returns>
        public static string GetRandomNumberString(int length)
        {
            string letterStr = "0123456789";
            // A fixed randomNum of 1 is passed; the variety comes from the cryptographic start
            // seed inside GetRandomString.
            return GetRandomString(letterStr, length, 1);
        }

        /// <summary>
        /// 生成随机字母字符串
        /// </summary>
        /// <param name="length">字符串长度</param>
        /// <returns>字符串</returns>
        public static string GetRandomLetterString(int length)
        {
            string letterStr = "abcdefghijklmnopqrstuvwxyz";
            return GetRandomString(letterStr, length, 1);
        }

        /// <summary>
        /// 生成随机字母与数字字符串
        /// </summary>
        /// <param name="length">字符串长度</param>
        /// <returns>字符串</returns>
        public static string GetRandomNumberLetterString(int length)
        {
            // Thirty-six characters, ten digits and 26 letters, so each position is drawn from 36
            // choices; their order does not change which characters can appear.
            string letterStr = "01234abcdefghijklmnopqrstuvwxyz56789";
            return GetRandomString(letterStr, length, 1);
        }

        # endregion

        # region 生成随机汉字字符串
        /// <summary>
        /// 产生随机汉字字符串
        /// </summary>
        /// <param name="length">字符串的长度</param>
        /// <returns>字符串</returns>
        public static string GetRandomChineseString(int length)
        {
            // A non-positive length returns before the encoding provider is registered.
            if (length <= 0) return "";
            // Registration makes GetEncoding with gb2312 available on runtimes that do not include
            // code-page encodings by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);//注册gb2312编码
            string strFirst = "";

            for (int i = 0; i < length; i++)
            {
                string[] strArrary = new string[16] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "a", "b", "c", "d", "e", "f" };

                Random random = new Random();

                // 定位
                int frist_seat = random.Next(11, 14);
                // Next(11, 14) gives 11, 12 or 13, that is b, c or d as the high hex digit of the
                // first byte.
                string perfectStr1 = strArrary[frist_seat].Trim();//字符占位第一位

                random = new Random(frist_seat * RandomNumberGenerator.GetInt32(int.MaxValue) + i);
                int numSeed = 0;
                // When the first digit is d, the second is limited to 0..6, so the first byte
                // stays within 0xB0..0xD6.
                if (frist_seat == 13)
                {
                    numSeed = random.Next(0, 7);
                }
                else
                {
                    numSeed = random.Next(0, 16);//同占位取0-15之间随机数
                }
                string perfectStr2 = strArrary[numSeed].Trim();

                random = new Random(numSeed * RandomNumberGenerator.GetInt32(int.MaxValue) + i);
                // Indexes 10..15 map to a..f, so the second byte's high digit is at least a.
                int tradeCode = random.Next(10, 16);
                string perfectStr3 = strArrary[tradeCode].Trim();//保证生成的是稳定汉字

                random = new Random(tradeCode * RandomNumberGenerator.GetInt32(int.MaxValue) + i);
                int last_seat = 0;
                // Excluding 0 after a and f after f keeps the second byte within 0xA1..0xFE.
                if (tradeCode == 10)
                {
                    last_seat = random.Next(1, 16);
                }
                else if (tradeCode == 15)
                {
                    last_seat = random.Next(0, 15);
                }
                else
                {
                    last_seat = random.Next(0, 16);//计算区位码
                }

                string perfectStr4 = strArrary[last_seat].Trim();
                // Example: indexes 11, 0, 10 and 1 give b0 and a1, so the pair is 0xB0, 0xA1,
                // which is decoded below as one GB2312 character.
                byte byte1 = Convert.ToByte((perfectStr1 + perfectStr2), 16);
                byte byte2 = Convert.ToByte((perfectStr3 + perfectStr4), 16);

                byte[] bufferConvert = new byte[2] { byte1, byte2 };

                Encoding chinese = Encoding.GetEncoding("gb2312");//十六进制转为汉字

                // Each two-byte pair is decoded on its own and appended, so the result has one
                // decoded character per iteration.
                string get_num = chinese.GetString(bufferConvert);

                strFirst = strFirst + get_num;
            }
            return strFirst;
        }

        # endregion

        # region Xml数据处理
        /// <summary>
        /// 转换成Xml字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string XmlEncode(string str)
        {
            // An empty string passes through unchanged; null throws on Length, as in the other
            // encode and decode helpers.
            if (str.Length > 0)
            {
                // & is replaced first so the & inside entities added by later steps is not escaped
                // again: a<b becomes a&lt;b, not a&amp;lt;b.
                str = str.Replace("&", "&amp;");
                str = str.Replace(">", "&gt;");
                str = str.Replace("<", "&lt;");
                str = str.Replace("\"", "&quot;");
                str = str.Replace("'", "&apos;");
            }
            return str;
        }

        /// <summary>
        /// 解码Xml字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string XmlDecode(string str)
        {
            if (str.Length > 0)
            {
                str = str.Replace("&gt;", ">");
                str = str.Replace("&lt;", "<");
                str = str.Replace("&quot;", "\"");
                str = str.Replace("&apos;", "'");
                // &amp; is decoded last so an escaped entity survives exactly one round: &amp;lt;
                // becomes &lt;, not <.
                str = str.Replace("&amp;", "&");
            }
            return str;
        }
        # endregion

        # region JSON数据处理
        /// <summary>
        /// JSON数据转义
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string JsonEncode(string str)
        {
            if (str.Length > 0)
            {
                // JScript's escape percent-encodes characters outside its unreserved set; a space
                // becomes %20 and characters above 0xFF become %uXXXX.
                str = Microsoft.JScript.GlobalObject.escape(str);
            }
            return str;
        }

        /// <summary>
        /// JSON数据去转义
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string JsonDecode(string str)
        {
            if (str.Length > 0)
            {
                // unescape reverses escape, turning %XX and %uXXXX sequences back into characters.
                str = Microsoft.JScript.GlobalObject.unescape(str);
            }
            return str;
        }
        # endregion

        # region Html数据处理

        /// <summary>
        /// 转换成Html文本编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string HtmlTextEncode(string str)
        {
            if (str.Length > 0)
            {
                // & goes first so entities produced by the later steps are not double-escaped.
                str = str.Replace("&", "&amp;");
                str = str.Replace(">", "&gt;");
                str = str.Replace("<", "&lt;");
                str = str.Replace("\"", "&quot;");
                str = str.Replace("'", "&apos;");
                // Spaces are replaced before line breaks are inserted, so the space inside <br />
                // stays literal, and its angle brackets stay because < and > were escaped earlier.
                str = str.Replace(" ", "&nbsp;");
                // \r\n is handled before \n so a Windows line ending becomes one <br /> rather
                // than a stray \r followed by a tag.
                str = str.Replace("\r\n", "<br />");
                str = str.Replace("\n", "<br />");
            }
            return str;
        }

        /// <summary>
        /// 解码Html编码的文本
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string HtmlTextDecode(string str)
        {
            if (str.Length > 0)
            {
                // All three break spellings turn into \n, so a \r\n encoded earlier comes back as
                // \n alone.
                str = str.Replace("<br />", "\n");
                str = str.Replace("<br/>", "\n");
                str = str.Replace("<br>", "\n");
                str = str.Replace("&gt;", ">");
                str = str.Replace("&lt;", "<");
                str = str.Replace("&quot;", "\"");
                str = str.Replace("&apos;", "'");
                str = str.Replace("&nbsp;", " ");
                // Last, for the same reason as in XmlDecode: &amp;nbsp; yields &nbsp;, not a
                // space.
                str = str.Replace("&amp;", "&");
            }
            return str;
        }
        # endregion

        #region 数据加密
        #region MD5加密
        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="str">原字符串</param>
        /// <returns>密文</returns>
        public static string MD5Encode(string str)
        {
            return MD5Encode(str, Encoding.UTF8);
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="str">原字符串</param>
        /// <param name="encoding">编码</param>
        /// <returns>密文</returns>
        public static string MD5Encode(string str, Encoding encoding)
        {
            // The text is turned into bytes with the given encoding first, so the same string can
            // hash differently under different encodings.
            byte[] encrypted = CreateMD5Byte(encoding.GetBytes(str));

            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < encrypted.Length; i++)
            {
                stringBuilder.AppendFormat("{0:x2}", encrypted[i]);
            }

            // Each of the 16 digest bytes becomes two hex digits and upper-casing follows, giving
            // 32 characters; for an empty string the result is D41D8CD98F00B204E9800998ECF8427E.
            return stringBuilder.ToString().ToUpper();
        }

        /// <summary>
        /// MD5运算
        /// </summary>
        /// <param name="original">原字节数组</param>
        /// <returns>密文</returns>
        public static byte[] CreateMD5Byte(byte[] original)
        {
            using (MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider())
            {
                // The provider is disposed after one hash; MD5 always yields 16 bytes whatever the
                // input length.
                return MD5.ComputeHash(original);
            }
        }
        #endregion

        #region 3des加密
        /// <summary>
        /// 3DES加密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="original">明文</param>
        /// <returns>密文</returns>
        public static string Encrypt(string original)
        {
            // Uses the built-in key and Encoding.Default; Decrypt(string) pairs with it by using
            // the same key and encoding.
            return Encrypt(original, "YOUR_DEFAULT_KEY", Encoding.Default);
        }

        /// <summary>
        /// 3DES加密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="original">明文</param>
        /// <param name="key">密钥</param>
        /// <returns>密文</returns>
        public static string Encrypt(string original, string key)
        {
            return Encrypt(original, key, Encoding.Default);
        }

        /// <summary>
        /// 3DES加密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="original">明文</param>
        /// <param name="key">密钥</param>
        /// <param name="encoding">字符编码</param>
        /// <returns>密文</returns>
        public static string Encrypt(string original, string key, Encoding encoding)
        {
            byte[] buff = encoding.GetBytes(original);
            // The key is encoded with the same encoding as the text; its length need not suit
            // Triple DES because it is hashed later.
            byte[] kb = encoding.GetBytes(key);
            // The ciphertext is Base64-encoded; for example 5 plaintext bytes pad to one 8-byte
            // block, which Base64 renders as 12 characters.
            return Convert.ToBase64String(Encrypt(buff, kb));
        }

        /// <summary>
        /// 3DES加密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="original">明文</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] original)
        {
            return Encrypt(original, Encoding.Default);
        }

        /// <summary>
        /// 3DES加密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="original">明文</param>
        /// <param name="encoding">字符编码</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] original, Encoding encoding)
        {
            // The encoding applies only to the key text, since original is already bytes.
            byte[] key = encoding.GetBytes("YOUR_DEFAULT_KEY");
            return Encrypt(original, key);
        }

        /// <summary>
        /// 3DES加密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="original">明文</param>
        /// <param name="key">密钥</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] original, byte[] key)
        {
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            {
                // The MD5 of any key bytes is 16 bytes, which Triple DES accepts as a two-part
                // key, so keys of any length work.
                des.Key = CreateMD5Byte(key);
                // ECB uses no IV, so the same input and key always give the same output and the
                // provider's default IV plays no part.
                des.Mode = CipherMode.ECB;

                using (ICryptoTransform transform = des.CreateEncryptor())
                {
                    // With the default PKCS7 padding the output length is the input rounded up to
                    // the next multiple of 8: 5 bytes give 8 and 8 bytes give 16.
                    return transform.TransformFinalBlock(original, 0, original.Length);
                }
            }
        }
        #endregion

        #region 3des解密
        /// <summary>
        /// 3DES解密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="encrypted">密文</param>
        /// <returns>明文</returns>
        public static string Decrypt(string encrypted)
        {
            return Decrypt(encrypted, "YOUR_DEFAULT_KEY", Encoding.Default);
        }

        /// <summary>
        /// 3DES解密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="encrypted">密文</param>
        /// <param name="encoding">字符编码</param>
        /// <returns>明文</returns>
        public static string Decrypt(string encrypted, Encoding encoding)
        {
            return Decrypt(encrypted, "YOUR_DEFAULT_KEY", encoding);
        }

        /// <summary>
        /// 3DES解密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="encrypted">密文</param>
        /// <param name="key">密钥</param>
        /// <returns>明文</returns>
        public static string Decrypt(string encrypted, string key)
        {
            return Decrypt(encrypted, key, Encoding.Default);
        }

        /// <summary>
        /// 3DES解密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="encrypted">密文</param>
        /// <param name="key">密钥</param>
        /// <param name="encoding">字符编码</param>
        /// <returns>明文</returns>
        public static string Decrypt(string encrypted, string key, Encoding encoding)
        {
            // Invalid Base64 throws FormatException before any decryption is attempted.
            byte[] buff = Convert.FromBase64String(encrypted);
            byte[] kb = encoding.GetBytes(key);
            // The decrypted bytes are read back with the same encoding used for the key, so it
            // must match the encoding the text was encrypted with.
            return encoding.GetString(Decrypt(buff, kb));
        }

        /// <summary>
        /// 3DES解密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="encrypted">密文</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] encrypted)
        {
            return Decrypt(encrypted, Encoding.Default);
        }

        /// <summary>
        /// 3DES解密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="encrypted">密文</param>
        /// <param name="encoding">字符编码</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] encrypted, Encoding encoding)
        {
            // Must be the same key text and encoding that Encrypt(byte[], Encoding) used, or the
            // derived key differs.
            byte[] key = encoding.GetBytes("YOUR_DEFAULT_KEY");
            return Decrypt(encrypted, key);
        }

        /// <summary>
        /// 3DES解密(默认用密钥MD5加密)
        /// </summary>
        /// <param name="encrypted">密文</param>
        /// <param name="key">密钥</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] encrypted, byte[] key)
        {
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            {
                // Key derivation and mode match Encrypt exactly; changing either side alone makes
                // earlier ciphertext unreadable.
                des.Key = CreateMD5Byte(key);
                des.Mode = CipherMode.ECB;

                using (ICryptoTransform transform = des.CreateDecryptor())
                {
                    // TransformFinalBlock strips the PKCS7 padding and returns the original byte
                    // count; input whose length is not a multiple of 8 cannot be decrypted.
                    return transform.TransformFinalBlock(encrypted, 0, encrypted.Length);
                }
            }
        }
        #endregion
        #endregion
    }
}

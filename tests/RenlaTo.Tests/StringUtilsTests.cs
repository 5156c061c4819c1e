/*
 * Checks StringUtils against fixed inputs and expected outputs. It covers cleaning text, XML and
 * HTML encoding with their decoders, and JavaScript-style escaping. Random strings are checked
 * only by length and alphabet. MD5 digests are checked, and 3DES round-trips text and bytes with
 * default and chosen keys and encodings.
 */
using System;
using System.Text;
using RenlaTo;
using Xunit;

namespace RenlaTo.Tests
{
    /// <summary>
    /// StringUtils: text, random strings and crypto
    /// </summary>
    public class StringUtilsTests
    {
        /// <summary>
        /// Special characters and the XML and HTML round trips
        /// </summary>
        [Fact]
        public void CleanAndEncodeText()
        {
            // Quotes, '=', ';', '-', '!', '%' and '&' are dropped, so only 'a b1' is left.
            Assert.Equal("a b1", StringUtils.ReplaceSpecialChar("a' b=1;--!%&"));
            string text = "<a href=\"x\">Tom & 'Jerry'</a>";
            Assert.Equal("&lt;a href=&quot;x&quot;&gt;Tom &amp; &apos;Jerry&apos;&lt;/a&gt;", StringUtils.XmlEncode(text));
            Assert.Equal(text, StringUtils.XmlDecode(StringUtils.XmlEncode(text)));
            // Spaces become &nbsp;, the existing '&' is escaped again to &amp;, and CRLF becomes
            // <br />. The decode below returns '\n', not '\r\n'.
            Assert.Equal("a&nbsp;&amp;lt;<br />b", StringUtils.HtmlTextEncode("a &lt;\r\nb"));
            Assert.Equal("a &lt;\nb", StringUtils.HtmlTextDecode(StringUtils.HtmlTextEncode("a &lt;\r\nb")));
        }

        /// <summary>
        /// JavaScript escape and unescape
        /// </summary>
        [Fact]
        public void JsonEscape()
        {
            // Characters above 0xFF use the %uXXXX form, a space becomes %20, and '+' is left as
            // it is.
            Assert.Equal("%u4E2D%u6587%20a+b", StringUtils.JsonEncode("中文 a+b"));
            Assert.Equal("中文 a+b", StringUtils.JsonDecode("%u4E2D%u6587%20a+b"));
        }

        /// <summary>
        /// Unique and random strings keep their length and alphabet
        /// </summary>
        [Fact]
        public void RandomStrings()
        {
            // The unique string is lowercase hex and may carry a leading minus sign.
            Assert.Matches("^-?[0-9a-f]+$", StringUtils.GenerateUniqueString());
            // With a 7-character request the result has exactly 7 characters from the alphabet. An
            // empty alphabet yields an empty string rather than an error.
            Assert.Matches("^[xyz]{7}$", StringUtils.GetRandomString("xyz", 7, 3));
            Assert.Equal("", StringUtils.GetRandomString("", 7, 3));
            Assert.Matches("^[0-9]{12}$", StringUtils.GetRandomNumberString(12));
            Assert.Matches("^[a-z]{12}$", StringUtils.GetRandomLetterString(12));
            Assert.Matches("^[0-9a-z]{12}$", StringUtils.GetRandomNumberLetterString(12));
        }

        /// <summary>
        /// GB2312 level-1 characters
        /// </summary>
        [Fact]
        public void RandomChinese()
        {
            string text = StringUtils.GetRandomChineseString(20);
            Assert.Equal(20, text.Length);
            byte[] bytes = Encoding.GetEncoding("gb2312").GetBytes(text);
            // Each character encodes to two GB2312 bytes, so 20 characters give 40. A lead byte of
            // 0xB0–0xD7 with a trail byte of 0xA1–0xFE is the level-1 block.
            Assert.Equal(40, bytes.Length);
            for (int i = 0; i < bytes.Length; i += 2)
            {
                Assert.InRange(bytes[i], 0xB0, 0xD7);
                Assert.InRange(bytes[i + 1], 0xA1, 0xFE);
            }
        }

        /// <summary>
        /// MD5
        /// </summary>
        [Fact]
        public void Md5()
        {
            // A digest is 32 uppercase hex digits. The one-argument overload matches the UTF-8
            // result, as the assert after next shows.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", StringUtils.MD5Encode("abc"));
            Assert.Equal("A7BAC2239FCDCB3A067903D8077C4A07", StringUtils.MD5Encode("中文", Encoding.UTF8));
            Assert.Equal(StringUtils.MD5Encode("中文", Encoding.UTF8), StringUtils.MD5Encode("中文"));
            // Even empty input gives a 16-byte digest.
            Assert.Equal(16, StringUtils.CreateMD5Byte(new byte[0]).Length);
        }

        /// <summary>
        /// Every 3DES overload round-trips; keys change the cipher text
        /// </summary>
        [Fact]
        public void TripleDes()
        {
            string text = "RenlaTo 三重DES";
            string withDefault = StringUtils.Encrypt(text);
            // Another key must give different cipher text, which shows the key reaches the cipher.
            Assert.NotEqual(withDefault, StringUtils.Encrypt(text, "other key"));
            Assert.Equal(text, StringUtils.Decrypt(withDefault));
            // The default decode and the explicit UTF-8 decode both restore this text.
            Assert.Equal(text, StringUtils.Decrypt(withDefault, Encoding.UTF8));
            Assert.Equal(text, StringUtils.Decrypt(StringUtils.Encrypt(text, "k"), "k"));
            // Key and encoding must match on both sides. Here the text travels as UTF-16 bytes.
            Assert.Equal(text, StringUtils.Decrypt(StringUtils.Encrypt(text, "k", Encoding.Unicode), "k", Encoding.Unicode));

            byte[] data = new byte[] { 1, 2, 3 };
            Assert.Equal(data, StringUtils.Decrypt(StringUtils.Encrypt(data)));
            Assert.Equal(data, StringUtils.Decrypt(StringUtils.Encrypt(data, Encoding.UTF8), Encoding.UTF8));
            // The byte overloads round-trip as well, even with a one-byte key.
            Assert.Equal(data, StringUtils.Decrypt(StringUtils.Encrypt(data, new byte[] { 9 }), new byte[] { 9 }));
        }
    }
}

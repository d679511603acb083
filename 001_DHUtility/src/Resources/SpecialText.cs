/*
 * Derives fixed-length key strings from input text, uses them as Triple DES keys for Base64 text
 * encryption, and converts keys to and from a dotted numeric display form. Every key method
 * funnels into HackingAway, which mixes the input in 32-character blocks and folds each result
 * character into a printable range. The range is picked by the static flags _filekey and
 * _filekey2, which each public method sets just before that call and clears after it. Each
 * derivation also stores its result in the shared _key, which the one-argument Encrypt and Decrypt
 * then use. All state is static, so concurrent callers share it.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;

using System.Net;

using System.IO;

namespace Resources
{
	/// <summary>
	/// 특정한 텍스트를 얻기 위한 클래스
	/// </summary>
	/// 
    public class SpecialText
    {
        /// <summary>
        /// Holds the last derived key from FileKey, FileKey2, HiddenKey1 or HiddenKey2, or a value
        /// set through Key. Encrypt and Decrypt without a key argument read it directly, without
        /// re-deriving it.
        /// </summary>
        private static string _key;
        /// <summary>
        /// Seed text that GetHiddenKey passes to HiddenKey1.
        /// </summary>
        private static string rts3542 = @"HIDDEN_KEY_SEED";
        /// <summary>
        /// While true, HackingAway folds every output character into 65..90, the ASCII uppercase
        /// letters.
        /// </summary>
        private static bool _filekey = false;
        /// <summary>
        /// While true, HackingAway folds every output character into 48..57, the ASCII digits. It
        /// is checked before _filekey, so it wins if both are set.
        /// </summary>
        private static bool _filekey2 = false;
        /// <summary>
        /// Passed as the version by the Key getter. Only values above 49 turn on the mixing in
        /// HackingAway; otherwise the output is 32 NUL characters.
        /// </summary>
        private static int _version;
        /// <summary>
        /// Defaults to 1 because HackingAway builds output only for release 1 and returns an empty
        /// string for any other value.
        /// </summary>
        private static int _release = 1;

        public SpecialText()
        {
        }

        public static int Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public static int Release
        {
            get { return _release; }
            set { _release = value; }
        }

        public static string Key
        {
            // Clears _filekey so the default range 32..99 applies, then derives a key from the
            // stored _key. The stored value is not changed.
            get { _filekey = false; return HackingAway(_key, _version, _release); }
            set { _key = value; }
        }

        public static string FileKey(string data, int version, int release)
        {
            _filekey = true; _filekey2 = false;
            // The input is trimmed and lowercased before mixing. _filekey limits the output to
            // uppercase letters.
            _key = HackingAway(data.Trim().ToLower(), version, release);
            _filekey = false; _filekey2 = false;
            return _key;
        }

        public static string GetHiddenKey()
        {
            // Version 50 is above the 49 threshold, so the mixing runs.
            return HiddenKey1(rts3542, 50, 1);
        }

        public static string FileKey2(string data, int version, int release)
        {
            _filekey = false; _filekey2 = true;
            // The input is trimmed and uppercased, and _filekey2 limits the output to digits.
            _key = HackingAway(data.Trim().ToUpper(), version, release);
            _filekey = false; _filekey2 = false;
            return _key;
        }

        internal static void Test()
        {
        }

        public static string HiddenKey1(string data, int version, int release)
        {
            _filekey = true; _filekey2 = false;
            // Reads data.Substring(7, 5), so data needs at least 12 characters or an
            // ArgumentOutOfRangeException is thrown. The substring is taken from the untrimmed
            // data.
            _key = HackingAway(data.Trim().ToUpper() + @"3uTwK" + data.Substring(7, 5), version, release);
            _filekey = false; _filekey2 = false;
            return _key;
        }

        public static string HiddenKey2(string data, int version, int release)
        {
            _filekey = true; _filekey2 = false;
            // Reads data.Substring(2, 7), so data needs at least 9 characters.
            _key = HackingAway(@"yTo7^" + data.Trim().ToUpper() + data.Substring(2, 7) + @"3uTwK", version, release);
            _filekey = false; _filekey2 = false;
            return _key;
        }


        /// <summary>
        /// Produces 32 characters for release 1 and an empty string for any other release. With
        /// version 49 or below, final is never filled, so all 32 characters are NUL.
        /// </summary>
        private static string HackingAway(string data, int version, int release)
        {
            string result = "";
            if (release == 1)
            {
                int len = data.Length;
                int fixed_len = 32;
                int idx = 0;
                // Doubles the text until it reaches 32 characters. For example, a 10-character
                // input becomes 20 and then 40 characters.
                while (len < fixed_len)
                {
                    data += data;
                    len = data.Length;
                }
                // Rounds the length up to whole 32-character blocks, so 40 characters gives n = 2.
                // The unused tail of chars stays zero.
                int n = len / fixed_len;
                if (len > n * fixed_len) n++;
                char[] chars = new char[n * fixed_len];
                char[] chars_o = new char[n * fixed_len];
                char[] chars_oo = new char[n * fixed_len * 5];
                char[] final = new char[fixed_len];
                for (int i = 0; i < data.Length; i++)
                {
                    chars[i] = data[i];
                }
                if (version > 49)
                {
                    while (n > idx)
                    {
                        int max = 0;
                        // Copies one block up to and including its first zero character. max
                        // counts the copied characters: 32 for a full block, and less for a padded
                        // last block.
                        for (int i = 0; i < fixed_len; i++)
                        {
                            chars_oo[i] = chars[i + idx * fixed_len];
                            max = i + 1;
                            if (chars_oo[i] == 0) break;
                        }
                        idx++;
                        try
                        {
                            // i advances as 0, 1, 3, 7, 15, and so on, so each block gets only a
                            // few overlapping writes. Any index that goes out of range throws, and
                            // the empty catch ends mixing for that block, leaving chars_o partly
                            // updated.
                            for (int i = 0; i < max - 5; )
                            {
                                int z = i + 3;
                                int zz = i + 2;
                                int z1 = i + 0;
                                int en = zz + 3;
                                int us = z1 + 7;
                                int pr = zz;
                                int pc = i + 3;
                                int av = i + 4;
                                int dt = en + 2;
                                int ti = en + 4;

                                chars_o[z1] = (char)(chars_oo[z1] * 2 + chars_oo[z1]);
                                // Uses index max - z1; with z1 = 0 this reads just past the copied
                                // block. That position is still inside chars_oo, which is five
                                // times the padded length.
                                chars_o[z1 + 1] = (char)(((chars_oo[en] + chars_oo[max - z1]) >> 1) + chars_oo[z1]);
                                chars_o[i + 2] = (char)(chars_oo[max - z] + chars_oo[max - (i + 2)] * 2);
                                chars_o[i + 3] = (char)(chars_oo[max - z1] + chars_oo[z]);
                                chars_o[i + 4] = (char)(chars_oo[ti] + chars_oo[max - 4] + 5);
                                // Reads chars_o[zz], which the line at i + 2 wrote earlier in the
                                // same pass, so these six writes must stay in this order.
                                chars_o[i + 5] = (char)(chars_oo[max - zz] + chars_o[zz] - pc);
                                i += i + 1;
                            }
                        }
                        catch { }
                        // chars_o is not cleared between blocks, so positions one block leaves
                        // unwritten keep the previous block's values. final adds up every block's
                        // output with char wraparound.
                        for (int i = 0; i < fixed_len; i++)
                        {
                            final[i] += chars_o[i];
                        }
                    }
                    #region someting

                    idx = 0;

                    // Fills each zero position from the nearest nonzero character 2, 3 or 4 places
                    // earlier, plus the position. For example, if final[10] is 0 and final[8] is
                    // 'A' (65), final[10] becomes 75. All four branches apply the same rule.
                    while (idx < (final as Array).Length)
                    {
                        if (final[idx] == 0)
                        {
                            if (idx < 15)
                            {
                                if (final[idx - 2] != 0) final[idx] = (char)(final[idx - 2] + idx);
                                else if (final[idx - 3] != 0) final[idx] = (char)(final[idx - 3] + idx);
                                else if (final[idx - 4] != 0) final[idx] = (char)(final[idx - 4] + idx);
                                else { }
                            }
                            else if (idx < 20)
                            {
                                if (final[idx - 2] != 0) final[idx] = (char)(final[idx - 2] + idx);
                                else if (final[idx - 3] != 0) final[idx] = (char)(final[idx - 3] + idx);
                                else if (final[idx - 4] != 0) final[idx] = (char)(final[idx - 4] + idx);
                                else { }
                            }
                            else if (idx < 25)
                            {
                                if (final[idx - 2] != 0) final[idx] = (char)(final[idx - 2] + idx);
                                else if (final[idx - 3] != 0) final[idx] = (char)(final[idx - 3] + idx);
                                else if (final[idx - 4] != 0) final[idx] = (char)(final[idx - 4] + idx);
                                else { }
                            }
                            else
                            {
                                if (final[idx - 2] != 0) final[idx] = (char)(final[idx - 2] + idx);
                                else if (final[idx - 3] != 0) final[idx] = (char)(final[idx - 3] + idx);
                                else if (final[idx - 4] != 0) final[idx] = (char)(final[idx - 4] + idx);
                                else { }
                            }
                        }
                        else { }
                        idx++;
                    }

                    int s = 32;
                    int e = 99;
                    if (_filekey2)
                    {
                        s = 48;
                        e = 57;
                    }
                    else if (_filekey)
                    {
                        s = 65;
                        e = 90;
                    }

                    // Steps by e - s until the value lands in [s, e], with at most 1000 steps each
                    // way. For example, with uppercase letters (65..90, step 25), 40 becomes 65
                    // and 100 becomes 75.
                    int range = e - s;
                    
                    for (idx = 0; idx < (final as Array).Length; idx++)
                    {
                        int fail_count = 0;
                        while (final[idx] < s && fail_count < 1000)
                        {
                            final[idx] += (char)range;
                            fail_count++;
                        }
                        fail_count = 0;
                        while (final[idx] > e && fail_count < 1000)
                        {
                            final[idx] -= (char)range;
                            fail_count++;
                        }
                    }
                    
                    #endregion
                }

                idx = 0;
                var builder = new StringBuilder();
                foreach (char ch in final)
                {
                    // final always holds exactly 32 characters, so this limit is never reached
                    // before the end of the loop.
                    if (idx >= fixed_len) break;
                    builder.Append(ch);
                    idx++;
                }

                result = builder.ToString();
            }
            else if (release == 2)
            {
            }
            return result;

        }

        /// <summary>
        /// 암호화 하기
        /// </summary>
        /// <param name="strToEncrypt">원래 텍스트</param>
        /// <returns>암호화된 텍스트</returns>
        public static string Encrypt(String strToEncrypt)
        {
            // The two-argument overload already catches its own errors and returns a fixed marker
            // string. This handler only adds the "Wrong Input." prefix for exceptions raised
            // outside it.
            try
            {
                return Encrypt(strToEncrypt, _key);
            }
            catch (Exception ex)
            {
                return "Wrong Input. " + ex.Message;
            }
        }
        /// <summary>
        /// 복호화 하기
        /// </summary>
        /// <param name="strEncrypted">암호화된 텍스트</param>
        /// <returns>원래 텍스트</returns>
        public static string Decrypt(String strEncrypted)
        {
            try
            {
                return Decrypt(strEncrypted, _key);
            }
            catch (Exception ex)
            {
                return "Wrong Input. " + ex.Message;
            }
        }


        /// <summary>
        /// 암호화 하기
        /// </summary>
        /// <param name="strToEncrypt">원래 텍스트</param>
        /// <returns>암호화된 텍스트</returns>
        public static string Encrypt(String strToEncrypt, string strKey)
        {
            try
            {
                TripleDESCryptoServiceProvider objDESCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider objHashMD5 = new MD5CryptoServiceProvider();

                byte[] byteHash, byteBuff;
                string strTempKey = strKey;

                // MD5 turns any key into 16 bytes, which Triple DES accepts as a two-part key.
                // Because of the ASCII encoding, non-ASCII key characters map to '?' and can
                // collide.
                byteHash = objHashMD5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(strTempKey));
                objHashMD5 = null;
                objDESCrypto.Key = byteHash;
                // ECB mode uses no IV, so the same plaintext under the same key always gives the
                // same Base64 output.
                objDESCrypto.Mode = CipherMode.ECB;

                // The plaintext is ASCII-encoded, so non-ASCII characters are replaced before
                // encryption and do not come back out of Decrypt.
                byteBuff = System.Text.Encoding.ASCII.GetBytes(strToEncrypt);
                String ret = (Convert.ToBase64String(objDESCrypto.CreateEncryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length), Base64FormattingOptions.None));
                return ret;
            }
            catch (Exception)
            {
                // On any failure this fixed string is returned instead of an exception, so callers
                // cannot tell it apart from ciphertext by type.
                return "??3ter427";
            }
        }

        /// <summary>
        /// 복호화 하기
        /// </summary>
        /// <param name="strEncrypted">암호화된 텍스트</param>
        /// <returns>원래 텍스트</returns>
        public static string Decrypt(String strEncrypted, string strKey)
        {
            try
            {
                TripleDESCryptoServiceProvider objDESCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider objHashMD5 = new MD5CryptoServiceProvider();

                byte[] byteHash, byteBuff;
                string strTempKey = strKey;

                byteHash = objHashMD5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(strTempKey));
                objHashMD5 = null;
                objDESCrypto.Key = byteHash;
                objDESCrypto.Mode = CipherMode.ECB;

                byteBuff = Convert.FromBase64String(strEncrypted);
                // The decrypted bytes are read back as ASCII, to match Encrypt. Bad Base64, a
                // wrong key, or bad padding all land in the catch.
                string strDecrypted = System.Text.Encoding.ASCII.GetString(objDESCrypto.CreateDecryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length));
                objDESCrypto = null;
                return strDecrypted;
            }
            catch (Exception)
            {
                return "??3teyd827";
            }
        }

        public static string GetUserDisplayKey(string key)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (char ch in key)
            {
                int num = (int)ch;
                builder.Append(num.ToString());
            }
            if (builder.Length > 11)
            {
                return builder.ToString().Substring(0, 3)
                            + "." + builder.ToString().Substring(3, 3)
                            + "." + builder.ToString().Substring(6, 3)
                            + "." + builder.ToString().Substring(9, 3);
            }
            else return builder.ToString();
        }

        public static string GetFileKeyFromUserNo(string userno)
        {
            StringBuilder builder = new StringBuilder();
            StringBuilder builder2 = new StringBuilder();
            foreach (char c in userno)
            {
                if (char.IsDigit(c)) builder.Append(c.ToString());
            }
            if (builder.Length == 12)
            {
                for (int i = 1; i < 12; i += 2)
                {
                    int num = int.Parse(builder[i - 1].ToString() + builder[i].ToString());
                    builder2.Append((char)num);
                }
            }
            return builder2.ToString();
        }

        public static string CreateHash(string srcPath)
        {
            // Makes separators uniform, so "\dir\file.txt" becomes ".dir.file.txt". The next line
            // then strips the single leading dot. srcPath must be non-empty because srcPath[0] is
            // read.
            if (srcPath.Contains(@"\")) srcPath = srcPath.Replace(@"\", ".");
            if (srcPath[0] == '.') srcPath = srcPath.Substring(1);

            byte[] bytes = Encoding.ASCII.GetBytes(srcPath);
            string base64String = "";

            using (var sha256 = SHA256.Create())
            {
                byte[] result = sha256.ComputeHash(bytes);
                // Base64 of the 32-byte SHA-256 digest is URL-encoded, so '+', '/' and '=' become
                // escape sequences in the returned text.
                base64String = WebUtility.UrlEncode(Convert.ToBase64String(result));
            }
            return base64String;
        }
    }
}

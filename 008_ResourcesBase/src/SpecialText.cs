/*
 * Derives fixed-length key strings from input text, and encrypts or decrypts ASCII text with
 * Triple DES keyed by an MD5 hash of a key string. All state is static: FileKey, FileKey2 and the
 * HiddenKey methods set the mode flags, run HackingAway and store the result in _key, which the
 * one-argument Encrypt and Decrypt then use as their key. Failures are not thrown but returned as
 * fixed marker strings. GetUserDisplayKey and GetFileKeyFromUserNo turn a key into grouped decimal
 * digits and back.
 */
using System;
using System.Text;
using System.Security.Cryptography;


namespace ResourcesBase
{
	public class SpecialText
	{
		/// <summary>
		/// Holds either the raw value set through Key or the last derived key; the Key getter
		/// re-derives from it on every read.
		/// </summary>
		private static string _key;
		/// <summary>
		/// Only the Key getter reads this; values above 49 switch on the mixing stage of
		/// HackingAway.
		/// </summary>
		private static int _version;

		//The 3 properties bellow determine the behaviour of the HackingAway method of the key compiler!!!
		private static bool _filekey = false;
		/// <summary>
		/// When true, HackingAway maps characters into 48..57; _filekey takes effect only while
		/// this is false.
		/// </summary>
		private static bool _filekey2 = false;
		/// <summary>
		/// HackingAway returns an empty string unless release is 1, so this default lets Key
		/// produce output without Release being set first.
		/// </summary>
		private static int _release = 1;

		/// <summary>
		/// Clears both shared mode flags; since all state is static, this affects every caller, not
		/// just the new instance.
		/// </summary>
		public SpecialText()
		{
			_filekey = false;
			_filekey2 = false;

			if (_filekey == false && _filekey2 == false)
			{
				_filekey = false;
				_filekey2 = false;
			}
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
			get
			{
				_filekey = false;
				// Derived from the raw _key with the current Version and Release, and with
				// _filekey cleared so the 32..99 range applies; reading does not change _key.
				return HackingAway(_key, _version, _release);
			}

			set
			{
				_key = value;
			}
		}

		/// <summary>
		/// Trims and lower-cases the input, then derives with _filekey set, so every character
		/// falls in 65..90; the result replaces _key, and the flags are cleared afterwards so later
		/// derivations use the default range.
		/// </summary>
		public static string FileKey(string data, int version, int release)
		{
			_filekey = true;
			_filekey2 = false;
			
			_key = HackingAway(data.Trim().ToLower(), version, release);
			
			_filekey = false;
			_filekey2 = false;

			return _key;
		}
		
        /// <summary>
        /// Like FileKey, but upper-cases the text and leaves both flags false, so characters land
        /// in the wider 32..99 range.
        /// </summary>
        public static string FileKey2(string data, int version, int release)
        {
            _filekey = false;
            _filekey2 = false;
			
            _key = HackingAway(data.Trim().ToUpper(), version, release);
			
            _filekey = false;
            _filekey2 = false;

            return _key;
        }
		
		
		public static string HiddenKey1(string data, int version, int release)
		{
			_filekey = true;
			_filekey2 = false;
			
			// Derives in the 65..90 range from the trimmed upper-case text, a fixed literal and
			// five characters from index 7 of the untrimmed data, which therefore needs at least
			// 12 characters.
			_key = HackingAway(data.Trim().ToUpper()+"3uTwK"+data.Substring(7,5), version, release);
			
			_filekey = false;
			_filekey2 = false;

			return _key;
		}
		
		
		public static string HiddenKey2(string data, int version, int release)
		{
			_filekey = true;
			_filekey2 = false;
			
			// Same range as HiddenKey1; Substring(2, 7) needs data of at least 9 characters.
			_key = HackingAway("yTo7^"+data.Trim().ToUpper()+data.Substring(2, 7)+"3uTwK", version, release);
			
			_filekey = false;
			_filekey2 = false;

			return _key;
		}

        /// <summary>
        /// Returns an empty string unless release is 1 and data is non-empty; otherwise the result
        /// always has exactly 32 characters. With version 49 or below, the mixing stage is skipped
        /// and all 32 characters are zero.
        /// </summary>
        private static string HackingAway(string data, int version, int release)
        {
            string key = "";

            if (release == 1 && data.Length > 0)
            {
                int pad = data.Length;
                //Get length 32
                int totalLen = 32;
                int k = 0;
                // Doubles the text until it has at least 32 characters, so 3 characters grow to 6,
                // 12, 24 and then 48.
                while (pad < totalLen)
                {
                    data += data;
                    pad = data.Length;
                }

                // Rounds up to whole 32-character blocks: 48 characters give loops 2, and the
                // arrays are sized 64 with the unused tail left zero.
                int loops = pad / totalLen;
                if (pad > loops * totalLen)
                {
                    loops++;
                }

                char[] _plam = new char[loops * totalLen];
                char[] _plam2 = new char[loops * totalLen];
                char[] _plam3 = new char[loops * totalLen * 5];
                char[] _plam4 = new char[totalLen];

                for (int i = 0; i < data.Length; i++)
                {
                    _plam[i] = data[i];
                }

                if ((version > 49))
                {

                    //Generate our saltygrits
                    while (loops > k)
                    {
                        // Copies one block into _plam3 and sets unk to the count up to and
                        // including the first zero character: a full block gives 32, and a first
                        // zero at index 16 gives 17.
                        int unk = 0;
                        for (int i = 0; i < totalLen; i++)
                        {
                            _plam3[i] = _plam[i + k * totalLen];
                            unk = i + 1;
                            if ((_plam3[i] == 0))
                            {
                                break;
                            }
                        }

                        k++;
                        try
                        {
                            // i runs 0, 1, 3, 7, 15 while it stays below unk - 5, so only _plam2
                            // indices up to 20 are written. Index errors are swallowed, leaving
                            // _plam2 partly updated, and _plam2 is not cleared between blocks.
                            for (int i = 0; i < unk - 5; i = i + i + 1)
                            {
                                _plam2[i] = (char)(_plam3[i] * 2 + _plam3[i]);
                                _plam2[i + 1] = (char)((_plam3[i + 5] + _plam3[(unk) - i] >> 1) + _plam3[i]);
                                _plam2[i + 2] = (char)(_plam3[(unk) - (i + 3)] + _plam3[(unk) - (i + 2)] * 2);
                                _plam2[i + 3] = (char)(_plam3[(unk) - i] + _plam3[i + 3]);
                                _plam2[i + 4] = (char)(_plam3[9 + i] + _plam3[(unk) - 4] + 5);
                                _plam2[i + 5] = (char)(_plam3[(unk) - (i + 2)] + _plam2[i + 2] - (i + 3));
                            }
                        }
                        catch
                        {
                        }

                        for (int i = 0; i < totalLen; i++)
                        {
                            // Sums each block's 32 mixed values into _plam4; char arithmetic wraps
                            // at 65536.
                            _plam4[i] = (char)(_plam4[i] + _plam2[i]);
                        }
                    }

                    // Fills zero positions from the value two, three or four places back plus the
                    // index, so a zero at 21 with _plam4[19] = 70 becomes 91. Working left to
                    // right, each filled value can feed later positions; all four index ranges
                    // apply the same rule.
                    for (int i = 0; i < _plam4.Length; i++)
                    {
                        if (_plam4[i] == 0)
                        {
                            if (i < 15)
                            {
                                if (_plam4[i - 2] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 2] + i);
                                }
                                else if (_plam4[i - 3] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 3] + i);
                                }
                                else if (_plam4[i - 4] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 4] + i);
                                }
                            }
                            else if (i < 20)
                            {
                                if (_plam4[i - 2] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[(i) - 2] + i);
                                }
                                else if (_plam4[i - 3] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[(i) - 3] + i);
                                }
                                else if (_plam4[i - 4] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[(i) - 4] + i);
                                }
                            }
                            else if (i < 25)
                            {
                                if (_plam4[i - 2] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 2] + i);
                                }
                                else if (_plam4[i - 3] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 3] + i);
                                }
                                else if (_plam4[i - 4] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 4] + i);
                                }
                            }
                            else
                            {
                                if (_plam4[i - 2] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 2] + i);
                                }
                                else if (_plam4[i - 3] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 3] + i);
                                }
                                else if (_plam4[i - 4] != 0)
                                {
                                    _plam4[i] = (char)(_plam4[i - 4] + i);
                                }
                            }
                        }
                    }

                    //Limites
                    int limit1 = 32;    //Start.
                    int limit2 = 99;    //Stop.
                    if (_filekey2)
                    {
                        limit1 = 48;    //Start.
                        limit2 = 57;    //Stop.
                    }
                    else if (_filekey)
                    {
                        limit1 = 65;    //Start.
                        limit2 = 90;    //Stop.
                    }

                    int limit4p5 = limit2 - limit1;

                    // Wraps each value into limit1..limit2 by adding or subtracting the span, at
                    // most 1000 steps each way: with 65..90, 200 drops by 25 five times to 75, and
                    // 60 rises to 85.
                    for (int i = 0; i < _plam4.Length; i++)
                    {
                        int failsafe = 0;
                        while (_plam4[i] < limit1 && failsafe < 1000)
                        {
                            _plam4[i] += (char)(limit4p5);
                            failsafe++;
                        }

                        failsafe = 0;
                        while (_plam4[i] > limit2 && failsafe < 1000)
                        {
                            _plam4[i] -= (char)(limit4p5);
                            failsafe++;
                        }
                    }
                }


                //Get the len 32 chars
                int k2 = 0;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // _plam4 has exactly 32 entries, so all of them are copied.
                foreach (char c in _plam4)
                {
                    if (k2 >= totalLen)
                    {
                        break;
                    }

                    sb.Append(c);
                    k2++;
                }

                key = sb.ToString();
            }
            else
            {
            }

            return key;
        }


		//Encrypt/Decrypt methods	
		public static string Encrypt(string encrypt)
		{
			// Uses the stored _key, so the result depends on whichever Key assignment or key
			// derivation ran last.
			try
			{
				return Encrypt(encrypt, _key);
			}
			catch (Exception exc)
			{
				return "Wrong Input. " + exc.Message;
			}
		}

		public static string Decrypt(string encrypted)
		{
			try
			{
				// Uses the same stored _key as the one-argument Encrypt.
				return Decrypt(encrypted, _key);
			}
			catch (Exception exc)
			{
				return "Wrong Input. " + exc.Message;
			}
		}

		/// <summary>
		/// The three-argument Decrypt strips this prefix again before decrypting.
		/// </summary>
		public static string EncryptWithPrefix(string encrypt, string key, string prefix)
		{
			return prefix + Encrypt(encrypt, key);
		}

		/// <summary>
		/// Undoes Encrypt's Base64 to return raw ciphertext bytes; Encrypt's error marker contains
		/// '?', so FromBase64String throws FormatException on it.
		/// </summary>
		public static byte[] EncryptCDATA(string encrypt, string key)
		{
			//<![CDATA[...]]> Must be done manually.
			return Convert.FromBase64String(Encrypt(encrypt, key));
		}

		/// <summary>
		/// The 16-byte MD5 hash of the ASCII key becomes the Triple DES key, and ECB encrypts each
		/// 8-byte block on its own; ASCII encoding turns non-ASCII characters into '?'. Null or
		/// empty input, or any exception, returns the fixed error string instead of Base64.
		/// </summary>
		public static string Encrypt(string encrypt, string key)
		{
			try
			{
				TripleDESCryptoServiceProvider hDes = new TripleDESCryptoServiceProvider();
				MD5CryptoServiceProvider hMd5 = new MD5CryptoServiceProvider();

				byte[] pbToEncrypt;
				byte[] pbKey;
				string _key;

				_key = key;
				pbKey = hMd5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(_key));
				hMd5 = null;

				hDes.Key = pbKey;
				hDes.Mode = CipherMode.ECB;

				if (!string.IsNullOrEmpty(encrypt))
				{
					pbToEncrypt = ASCIIEncoding.ASCII.GetBytes(encrypt);
					return Convert.ToBase64String(hDes.CreateEncryptor().TransformFinalBlock(pbToEncrypt, 0, pbToEncrypt.Length));
				}
			}
			catch (Exception)
			{
				//Returns the ERROR key.
			}

			return "??3ter427";
		}

		public static string DecryptCDATA(string encrypted, string key)
		{
			// Removes the 9-character CDATA opener, matched case-insensitively; trailing ']'
			// characters are dropped later by AnotherDecode64.
			if (encrypted.StartsWith("<![CDATA[", StringComparison.OrdinalIgnoreCase))
			{
				return Decrypt(encrypted.Substring(9), key);
			}
			else
			{
				return Decrypt(encrypted, key);
			}
		}

		/// <summary>
		/// Same key derivation as Encrypt, applied to raw ciphertext bytes; any failure returns the
		/// decrypt error marker, which differs from the encrypt one.
		/// </summary>
		public static string Decrypt(byte[] byteBuff, string key)
		{
			try
			{
				TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

				byte[] pbKey;
				string _key;

				_key = key;
				pbKey = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(_key));
				md5 = null;

				tdes.Key = pbKey;
				tdes.Mode = CipherMode.ECB;

				string decrypted = ASCIIEncoding.ASCII.GetString(tdes.CreateDecryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length));

				tdes = null;
				return decrypted;
			}
			catch (Exception)
			{
				//Returns the ERROR key.
			}

			return "??3teyd827";
		}

		/// <summary>
		/// A value not starting with the prefix is returned unchanged, as is any non-empty value
		/// when the prefix is null or empty. An empty value, or one no longer than the prefix,
		/// yields "", so prefix "ENC:" with "ENC:" gives "".
		/// </summary>
		public static string Decrypt(string encrypted, string key, string prefix)
		{
			if (!string.IsNullOrEmpty(encrypted) && !string.IsNullOrEmpty(prefix))
			{
				if (encrypted.Length > prefix.Length)
				{
					if (encrypted.Substring(0, prefix.Length) == prefix)
					{
						return Decrypt(encrypted.Substring(prefix.Length), key);
					}
					else
					{
						return encrypted;
					}
				}
			}
			else if (!string.IsNullOrEmpty(encrypted))
			{
				return encrypted;
			}
			return "";
		}

		/// <summary>
		/// Counterpart of Encrypt(string, string): the text is Base64-decoded with lenient padding,
		/// then decrypted with the same MD5-derived key. Null or empty input and any failure return
		/// the fixed decrypt error string.
		/// </summary>
		public static string Decrypt(string encrypted, string key)
		{
			try
			{
				TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

				byte[] toDecrypt;
				byte[] pbKey;
				string _key;

				_key = key;
				pbKey = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(_key));
				md5 = null;

				tdes.Key = pbKey;
				tdes.Mode = CipherMode.ECB;

				if (!string.IsNullOrEmpty(encrypted))
				{
                    // Spaces are read as '+', since space is not a Base64 character and '+' is.
                    if (encrypted.IndexOf(' ') > -1)
                        encrypted = encrypted.Replace(' ', '+');

					toDecrypt = AnotherDecode64(encrypted);
					string decrypted = ASCIIEncoding.ASCII.GetString(tdes.CreateDecryptor().TransformFinalBlock(toDecrypt, 0, toDecrypt.Length));

					tdes = null;
					return decrypted;
				}
			}
			catch (Exception)
			{
				//Returns the ERROR key.
			}

			return "??3teyd827";
		}

		/// <summary>
		/// Trims trailing ']' and '=' characters, then re-pads to a multiple of four: "QUI" gets
		/// one '=', "QQ" gets two and "QUJD" none. A remainder of 1 cannot be valid Base64, so an
		/// empty array is returned instead.
		/// </summary>
		private static byte[] AnotherDecode64(string base64Decoded)
		{
			string endsWithP = base64Decoded.TrimEnd(']');
			
			string endsWithI = endsWithP.TrimEnd('=');
			
			int len = endsWithI.Length;

			int _MOD4 = len - (len / 4 * 4);

			switch (_MOD4 % 4)
			{
				case 1:
					{
						//empty stream
						return new byte[0];
					}
				case 0:
					{
						_MOD4 = 0;
						break;
					}
				case 2:
					{
						_MOD4 = 2;
						break;
					}
				case 3:
					{
						_MOD4 = 1;
						break;
					}
			}

			endsWithI += new string('=', _MOD4);

			return Convert.FromBase64String(endsWithI);
		}

		//This method converts the key into a beautified key. We only use this for the user display. 
		public static string GetUserDisplayKey(string key)
		{
			System.Text.StringBuilder createVal = new System.Text.StringBuilder();
			foreach (char c in key)
			{
				int converted = c;
				createVal.Append(converted.ToString());
			}

			if (createVal.Length > 10)
				return createVal.ToString().Substring(0, 3) + "." + createVal.ToString().Substring(3, 3) + "." + createVal.ToString().Substring(6, 3) + "." + createVal.ToString().Substring(9, 3);
			else
				return createVal.ToString();
		}

		//This method converts the user number into a license key.
		public static string GetFileKeyFromUserNo(string userNumber)
		{
			//remove any non-digits
			StringBuilder sb = new StringBuilder();

            foreach (char c in userNumber)
			{
				if (Char.IsDigit(c))
				{
					sb.Append(c.ToString());
				}
			}

			if (sb.Length == 12)
			{
				//process two characters at a time
				StringBuilder sb2 = new StringBuilder();

				for (int i = 1; i < 12; i += 2)
				{
					//Get the real ASCII code
					int val = int.Parse(sb[i - 1].ToString() + sb[i].ToString());
					sb2.Append((char)val);
				}

				return sb2.ToString();
			}

			return string.Empty;
		}
	}
}

/*
 * Holds crypto helpers. E and D encrypt and decrypt strings with AES, using a key and IV derived
 * from a password and a salt with PBKDF2 (Rfc2898DeriveBytes). GetRandomBase64String produces a
 * random 16-byte value as Base64. EncodeMCOneFile encrypts a file with AES-CBC, using a key hashed
 * from a Base64 passphrase. The data's first plaintext bytes are the IV itself, and the output
 * goes to a new file or, when the source path is given as the output, replaces the source.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Windows.Threading;
using System.Security.Principal;

namespace JaldaVo
{
    public class MCUtils
    {
        public MCUtils()
        {
        }

        /// <summary>
        /// Encrypt a string using a password
        /// </summary>
        /// <param name="s">salt; if null a random salt is created</param>
        /// <returns>A string containing the actual salt and the encrypted string. Split in two substrings with separator '|'.</returns>
        public static string E(string p, string sKey, byte[] s)
        {
            // An empty or null input returns "" without any encryption.
            var sEncrypt = p;
            if (!string.IsNullOrEmpty(sEncrypt))
            {
                try
                {
                    // A random 24-byte salt is created only when none is passed. A given salt
                    // array is used as is, whatever its length.
                    byte[] salt = new byte[24];
                    if (s != null)
                        salt = s;
                    else
                    {
                        using (RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider())
                        {
                            provider.GetBytes(salt);
                        }
                    }

                    // Text is encoded as UTF-16 (Encoding.Unicode), so D must decode with the same
                    // encoding.
                    byte[] bytesInput = Encoding.Unicode.GetBytes(sEncrypt);

                    using (Aes am = Aes.Create())
                    {
                        using (var rfc = new Rfc2898DeriveBytes(sKey, salt))
                        {
                            // Key and IV come from one derived byte stream: 32 bytes first, then
                            // the next 16. D takes them in the same order; changing the order in
                            // only one method would break decryption.
                            am.Key = rfc.GetBytes(32);
                            am.IV = rfc.GetBytes(16);

                            using (var ms = new MemoryStream())
                            {
                                using (var cs = new CryptoStream(ms, am.CreateEncryptor(), CryptoStreamMode.Write))
                                {
                                    cs.Write(bytesInput, 0, bytesInput.Length);
                                }
                                // With a caller-supplied salt, only the Base64 ciphertext is
                                // returned, because the caller must supply the same salt to D.
                                // Otherwise the format is "saltBase64|cipherBase64".
                                if (s != null)
                                    return Convert.ToBase64String(ms.ToArray());

                                var s1 = Convert.ToBase64String(salt) + "|" + Convert.ToBase64String(ms.ToArray());
                                return s1;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return "";
        }

        /// <summary>
        /// Decrypt a string
        /// </summary>
        /// <param name="s">salt; if null it is read from the encrypted string</param>
        /// <returns>A String decrypted string</returns>
        public static string D(string p, string sKey, byte[] s)
        {
            // Reverses E. Without a salt, it expects "salt|cipher" and splits it. With a salt, the
            // whole input is the ciphertext. On any failure it returns the input unchanged, so
            // text that was never encrypted comes back as it is, whereas E returns "" on failure.
            var sEncrypt = p;
            if (!string.IsNullOrEmpty(sEncrypt))
            {
                try
                {
                    byte[] salt;
                    byte[] bytesDecrypted;
                    if (s == null)
                    {
                        // Turns spaces back into '+', so Base64 whose '+' characters were replaced
                        // with spaces still decodes.
                        var strData = sEncrypt.Replace(" ", "+").Split(new Char[] { '|' });
                        salt = System.Convert.FromBase64String(strData[0]);
                        bytesDecrypted = Convert.FromBase64String(strData[1]);
                    }
                    else
                    {
                        salt = s;
                        bytesDecrypted = Convert.FromBase64String(sEncrypt);
                    }
                    using (Aes am = Aes.Create())
                    {
                        using (var rfc = new Rfc2898DeriveBytes(sKey, salt))
                        {
                            am.Key = rfc.GetBytes(32);
                            am.IV = rfc.GetBytes(16);

                            using (var ms = new MemoryStream())
                            {
                                using (var cs = new CryptoStream(ms, am.CreateDecryptor(), CryptoStreamMode.Write))
                                {
                                    cs.Write(bytesDecrypted, 0, bytesDecrypted.Length);
                                }
                                return System.Text.Encoding.Unicode.GetString(ms.ToArray());
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return sEncrypt;
                }
            }
            return "";
        }

        /// <summary>
        /// Uses a freshly generated AES IV as a 16-byte random value. Its Base64 form is 24
        /// characters, including "==" padding. Returns "" if generation fails.
        /// </summary>
        public string GetRandomBase64String()
        {
            string sReturn = "";
            try
            {
                using (AesCryptoServiceProvider mySPAES = new AesCryptoServiceProvider())
                {
                    mySPAES.GenerateIV();
                    sReturn = System.Convert.ToBase64String(mySPAES.IV);
                }
            }
            catch (Exception ec)
            {
                var s = ec.Message;
            }
            return sReturn;
        }
        /// <summary>
        /// When the source and output paths are the same (compared ignoring case), it writes to
        /// "&lt;output&gt;.encrypted" first. Only after a non-empty result does it delete the
        /// source and rename the new file. Errors are appended to sError, separated by newlines,
        /// and the method returns false.
        /// </summary>
        public bool EncodeMCOneFile(string sSourceFile, string sOutputFile, string sPassphraseBase64, string strIVBase64, ref string sError)
        {
            var bRet = false;
            FileStream fsSource = null;
            FileStream fsDestination = null;
            string sOutput = sOutputFile;
            if (string.Compare(sSourceFile, sOutputFile, true) == 0)
                sOutput += ".encrypted";
            try
            {
                byte[] cryptKey = null, cryptIV;
                cryptIV = System.Convert.FromBase64String(strIVBase64);
                using (var sha256 = SHA256.Create())
                {
                    byte[] bytesIn = System.Convert.FromBase64String(sPassphraseBase64);
                    // The key is the SHA-256 hash of the decoded passphrase bytes. Assigning this
                    // 32-byte key after KeySize makes the effective key size 256 bits.
                    cryptKey = sha256.ComputeHash(bytesIn);
                }
                AesCryptoServiceProvider mySPAES = new AesCryptoServiceProvider()
                {
                    BlockSize = 128,
                    KeySize = 128,
                    Key = cryptKey,
                    IV = cryptIV,
                    Padding = PaddingMode.PKCS7,
                    Mode = CipherMode.CBC
                };
                try
                {
                    using (var cryptor = mySPAES.CreateEncryptor(mySPAES.Key, mySPAES.IV))
                    {
                        using (fsSource = new FileStream(sSourceFile, FileMode.Open))
                        {
                            // CreateNew throws if the output path already exists, including a
                            // leftover ".encrypted" file.
                            using (fsDestination = new FileStream(sOutput, FileMode.CreateNew))
                            {
                                var inputblock = (int)cryptor.InputBlockSize;
                                var outputblock = (int)cryptor.OutputBlockSize;
                                // AES reports a 16-byte block and can transform several blocks at
                                // once. Because 16 is not below 5 but is below 17, the buffer
                                // becomes 16 × 1024 × 256 = 4,194,304 bytes, and input and output
                                // buffers are the same size.
                                int intreadblock = inputblock > 0 ? inputblock : 1024;
                                int intwriteblock = outputblock > 0 ? outputblock : 1024;
                                if (cryptor.CanTransformMultipleBlocks)
                                {
                                    if (inputblock < 5)
                                        intreadblock = inputblock * 1024 * 1024;
                                    else if (inputblock < 17)
                                        intreadblock = inputblock * 1024 * 256;
                                    intwriteblock = intreadblock;
                                }

                                byte[] bytesInBlock = new byte[intreadblock];
                                byte[] bytesOutBlock = new byte[intwriteblock];

                                int offset = 0, inputlen;
                                // For a non-empty file, the IV bytes are copied to the start of
                                // the first buffer, so they are encrypted as the first plaintext
                                // block ahead of the file data. The file is then read into the
                                // rest of the buffer, from offset 16. An empty source writes
                                // nothing, and the method returns false.
                                if (fsSource.Length > 0 && cryptIV.Length != 0)
                                {
                                    offset = cryptIV.Length;
                                    var index1 = 0;
                                    if (cryptIV.Length >= intreadblock)
                                    {
                                        while (offset >= intreadblock && offset > 0)
                                        {
                                            var encryptLength1 = cryptor.TransformBlock(cryptIV, index1, intreadblock, bytesOutBlock, 0);
                                            fsDestination.Write(bytesOutBlock, 0, encryptLength1);
                                            offset -= intreadblock;
                                            index1 += intreadblock;
                                        }
                                    }
                                    for (int i = 0, j = index1; j < cryptIV.Length && i < bytesInBlock.Length; i++, j++)
                                    {
                                        bytesInBlock[i] = cryptIV[j];
                                    }
                                }

                                if ((inputlen = fsSource.Read(bytesInBlock, offset, intreadblock - offset)) > 0)
                                {
                                    // The IV bytes already in the buffer are counted. For example,
                                    // a 10-byte file gives inputlen 26, goes straight to the final
                                    // block and comes out as 32 bytes after PKCS7 padding.
                                    inputlen += offset;
                                    do
                                    {
                                        // Full buffers with more data left go through
                                        // TransformBlock. The last chunk goes through
                                        // TransformFinalBlock, which adds the PKCS7 padding.
                                        if (inputlen == intreadblock && fsSource.Position < fsSource.Length)
                                        {
                                            var encryptLength2 = cryptor.TransformBlock(bytesInBlock, 0, inputlen, bytesOutBlock, 0);
                                            fsDestination.Write(bytesOutBlock, 0, encryptLength2);
                                        }
                                        else
                                        {
                                            byte[] outputBytes = cryptor.TransformFinalBlock(bytesInBlock, 0, inputlen);
                                            fsDestination.Write(outputBytes, 0, outputBytes.Length);
                                        }
                                    } while ((inputlen = fsSource.Read(bytesInBlock, 0, intreadblock)) > 0);
                                }
                                // Success is judged only by the output file being non-empty.
                                bRet = (fsDestination.Length > 0);
                                mySPAES.Clear();
                                fsDestination.Flush();
                            }
                        }
                    }
                    fsSource = null;
                    fsDestination = null;
                    if (bRet && string.Compare(sSourceFile, sOutputFile, true) == 0)
                    {
                        System.IO.File.Delete(sSourceFile);
                        System.IO.File.Move(sOutput, sOutputFile);
                    }
                }
                finally
                {
                    if (mySPAES != null)
                        mySPAES.Dispose();
                }
            }
            catch (Exception ec)
            {
                if (!string.IsNullOrEmpty(sError))
                    sError += "\n";
                sError += ec.Message;
                bRet = false;
            }
            try
            {
                if (fsSource != null)
                    fsSource.Dispose();
                if (fsDestination != null)
                    fsDestination.Dispose();
            }
            catch (Exception ec5)
            {
                if (!string.IsNullOrEmpty(sError))
                    sError += "\n";
                sError += ec5.Message;
            }
            return bRet;
        }

    }
}

/*
 * Covers two address parsers and one file encryption. SLMailContacts.ParseMailAdresses turns a
 * typed recipient string into a map from address to display name. InputMailAdressList keeps parsed
 * entries with their character positions, so an entry can be found from a cursor position, and it
 * can be updated after an edit. The last test decrypts EncodeMCOneFile's output with AES to check
 * the written layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class MailTests
    {
        [Fact]
        public void ParseMailAdresses_reads_plain_and_named_addresses()
        {
            // Entries are split at ';' and at newlines and then trimmed; a plain address maps to
            // an empty name, and 'Name <address>' maps the address to the name.
            string sMailTo = "anna@example.org; \nBen Miller <ben@example.net>";
            Dictionary<string, string> parsed = SLMailContacts.ParseMailAdresses(sMailTo);

            Assert.Equal(2, parsed.Count);
            Assert.Equal("", parsed["anna@example.org"]);
            Assert.Equal("Ben Miller", parsed["ben@example.net"]);
        }

        [Fact]
        public void ParseMailAdresses_leaves_out_a_bad_entry()
        {
            // A comma also separates entries; the entry with a space after '@' is dropped while
            // the valid one is kept.
            string sMailTo = "anna@example.org, ben@ example.net";
            Dictionary<string, string> parsed = SLMailContacts.ParseMailAdresses(sMailTo);

            Assert.Equal(new[] { "anna@example.org" }, parsed.Keys);
        }

        [Fact]
        public void InputMailAdressList_finds_the_address_at_a_position_and_the_next_one()
        {
            InputMailAdressList list = new InputMailAdressList();
            list.UpdateMailAdressList("anna@example.org; Ben <ben@example.net>", -1);

            // Position 3 lies in the first entry. Its text keeps the trailing '; ', so it spans 18
            // characters, while _nLen counts only the 16 of the address; the next entry therefore
            // starts at 18.
            InputMailAdress first = list.GetMailAdrFromPos(3);
            Assert.Equal(0, first._nFromPos);
            Assert.Equal("anna@example.org; ", first._sMailAdress);
            Assert.Equal("anna@example.org".Length, first._nLen);

            InputMailAdress next = list.GetNextAdrFromPos(1);
            Assert.Equal("Ben <ben@example.net>", next._sMailAdress);
            Assert.Equal(18, next._nFromPos);
            Assert.True(first._bIsValid && next._bIsValid);

            // 100 lies past the end of the text, and 19 falls inside the last entry, which has
            // nothing after it; both give null.
            Assert.Null(list.GetMailAdrFromPos(100));
            Assert.Null(list.GetNextAdrFromPos(19));
        }

        [Fact]
        public void InputMailAdressList_reports_the_first_invalid_address()
        {
            InputMailAdressList list = new InputMailAdressList();
            list.UpdateMailAdressList("anna@example.org; ben@@example.net", -1);

            Assert.Equal("ben@@example.net", list.GetFirstInvalidAdr()._sMailAdress);
        }

        [Fact]
        public void InputMailAdressList_parses_text_cut_short_before_a_later_address()
        {
            InputMailAdressList list = new InputMailAdressList();
            list.UpdateMailAdressList("anna@example.org; ben@example.net", -1);
            // Everything after "an" is replaced by "x"; the old address at 18 lies past the new end.
            list.UpdateMailAdressList("anx", 2);

            Assert.Equal("anx", list.GetMailAdrFromPos(0)._sMailAdress);
        }

        [Fact]
        public void EncodeMCOneFile_pads_a_file_that_fills_the_last_buffer_exactly()
        {
            byte[] iv = new byte[16];
            // The password goes in as Base64 of its UTF-16 bytes, and the key used below is the
            // SHA-256 of those bytes.
            byte[] pass = System.Text.Encoding.Unicode.GetBytes("secret");
            // With the 16 IV bytes in front, the data fills the 4 MiB buffer exactly.
            byte[] data = new byte[4 * 1024 * 1024 - iv.Length];
            string src = Path.GetTempFileName();
            string dst = src + ".out";
            try
            {
                File.WriteAllBytes(src, data);
                string sError = "";
                Assert.True(new MCUtils().EncodeMCOneFile(src, dst, Convert.ToBase64String(pass), Convert.ToBase64String(iv), ref sError), sError);

                byte[] cipher = File.ReadAllBytes(dst);
                using (Aes aes = Aes.Create())
                using (SHA256 sha = SHA256.Create())
                {
                    // Aes.Create defaults to CBC with PKCS7 padding, so TransformFinalBlock throws
                    // unless a full padding block follows the block-aligned 4 MiB; the plaintext
                    // must be the IV bytes followed by the data.
                    byte[] plain = aes.CreateDecryptor(sha.ComputeHash(pass), iv).TransformFinalBlock(cipher, 0, cipher.Length);
                    Assert.Equal(iv.Concat(data), plain);
                }
            }
            finally
            {
                File.Delete(src);
                File.Delete(dst);
            }
        }
    }
}

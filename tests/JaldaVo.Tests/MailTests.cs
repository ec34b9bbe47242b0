using System;
using System.Collections.Generic;
using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class MailTests
    {
        [Fact]
        public void ParseMailAdresses_reads_plain_and_named_addresses()
        {
            string sMailTo = "anna@example.org; \nBen Miller <ben@example.net>";
            Dictionary<string, string> parsed = SLMailContacts.ParseMailAdresses(sMailTo);

            Assert.Equal(2, parsed.Count);
            Assert.Equal("", parsed["anna@example.org"]);
            Assert.Equal("Ben Miller", parsed["ben@example.net"]);
        }

        [Fact]
        public void ParseMailAdresses_leaves_out_a_bad_entry()
        {
            string sMailTo = "anna@example.org, ben@ example.net";
            Dictionary<string, string> parsed = SLMailContacts.ParseMailAdresses(sMailTo);

            Assert.Equal(new[] { "anna@example.org" }, parsed.Keys);
        }

        [Fact]
        public void InputMailAdressList_finds_the_address_at_a_position_and_the_next_one()
        {
            InputMailAdressList list = new InputMailAdressList();
            list.UpdateMailAdressList("anna@example.org; Ben <ben@example.net>", -1);

            InputMailAdress first = list.GetMailAdrFromPos(3);
            Assert.Equal(0, first._nFromPos);
            Assert.Equal("anna@example.org; ", first._sMailAdress);
            Assert.Equal("anna@example.org".Length, first._nLen);

            InputMailAdress next = list.GetNextAdrFromPos(1);
            Assert.Equal("Ben <ben@example.net>", next._sMailAdress);
            Assert.Equal(18, next._nFromPos);
            Assert.True(first._bIsValid && next._bIsValid);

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
    }
}

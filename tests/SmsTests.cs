/*
 * Checks how Functions.SendSMS hands text to the SMS gateway and records each send in the SMS
 * table, and how GetLongMessage encodes long text. What the gateway accepted is read back from the
 * file that Reset empties.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TorleVik;
using Xunit;

namespace Tests
{
    public class SmsTests
    {
        public SmsTests()
        {
            Db.Reset();
        }

        // What the gateway stand-in accepted: one line a number.
        static List<JObject> Sent()
        {
            return File.ReadAllLines(Db.GatewayMessages).Select(JObject.Parse).ToList();
        }

        [Fact]
        public void ATextToOneNumberGoesByUnicastAndIsAudited()
        {
            Assert.True(new Functions().SendSMS("Winners For DrawNo :1."));
            JObject sent = Sent().Single();
            // A single configured number goes as unicast, type 1, with empty octets.
            Assert.Equal(new[] { "unicast", "96170000001", "DrawSim", "1", "Winners For DrawNo :1.", "" },
                new[] { "operation", "number", "senderId", "type", "text", "octets" }.Select(f => (string)sent[f]));
            object[] audit = Db.Rows("SELECT Message, Flag, ChannelID, Mobile FROM SMS").Single();
            // The audit row has flag DrawSimulator, channel 12 and the number encrypted under
            // Db.MobileKey.
            Assert.Equal(new object[] { "Winners For DrawNo :1.", "DrawSimulator", 12 }, audit.Take(3));
            Assert.Equal("96170000001", new clsEncryption().AesDecryptString((string)audit[3], Db.MobileKey));
        }

        [Fact]
        public void ACommaListGoesByBroadcast()
        {
            Db.Rows("UPDATE SysConfig SET mobileNbrsToAlert = '96170000001,96170000002'");
            Assert.True(new Functions().SendSMS("text"));
            // Each number in the list gets its own broadcast line.
            Assert.Equal(new[] { "broadcast:96170000001", "broadcast:96170000002" }, Sent().Select(s => s["operation"] + ":" + s["number"]));
        }

        [Fact]
        public void ATextOver160CharactersCarriesTheLongMessageOctets()
        {
            var functions = new Functions();
            // At 161 characters, one past 160, the message switches to type 2 and carries
            // GetLongMessage's octets.
            string text = new string('w', 161);
            Assert.True(functions.SendSMS(text));
            JObject sent = Sent().Single();
            Assert.Equal("2", (string)sent["type"]);
            Assert.Equal(text, (string)sent["text"]);
            Assert.Equal(functions.GetLongMessage(text), (string)sent["octets"]);
        }

        [Fact]
        public void AWrongPasswordSendsNothingButIsAudited()
        {
            Db.Rows("UPDATE SMS_Config SET SMSPassword = @p0", new clsEncryption().AesEncryptString("wrong", "SMS_PASSWORD_AES_KEY_PLACEHOLDER"));
            // With a wrong password SendSMS returns false and the gateway records nothing, yet the
            // audit row is still written.
            Assert.False(new Functions().SendSMS("text"));
            Assert.Empty(Sent());
            Assert.Single(Db.Rows("SELECT * FROM SMS"));
        }

        [Fact]
        public void TheLongMessageOfTwoPartsHasAHeaderForEach()
        {
            // The 200 characters split into parts of 153 and 47. After the leading segment, each
            // part gets the same header, then the part count 02 and its 1-based index, then each
            // character as two hex digits: a as 61, b as 62.
            string text = new string('a', 153) + new string('b', 47);
            string expected = "000040" + "050003C8" + "02" + "01" + string.Concat(Enumerable.Repeat("61", 153))
                + "050003C8" + "02" + "02" + string.Concat(Enumerable.Repeat("62", 47));
            Assert.Equal(expected, new Functions().GetLongMessage(text));
        }
    }
}

/*
 * Covers the Brassco brand, where the program logs in to the encoder first. The card number the
 * encoder returns ends up in the CARDNO of every RES_NAME row of that reservation. The test waits
 * on those CARDNO values to follow progress. It then checks the responses, the exact message
 * sequence, and how a restarted encoder affects the next two rows.
 */
using System.Linq;
using Stubs;
using Xunit;

namespace KapiKart.Tests
{
    public class BrasscoTests
    {
        [Fact]
        public void BrasscoHandlesPendingRowsOneAfterAnotherWithTheCardNumbersTheEncoderGives()
        {
            using (var hotel = new Hotel("Brassco"))
            {
                var encoder = new BrasscoEncoder(hotel.EncoderPort);
                hotel.Encoder = encoder;
                // Two guests share reservation 501, so both should receive the same card number,
                // while reservation 502 gets its own.
                var firstGuest = hotel.ResName(1, 501);
                var secondGuest = hotel.ResName(2, 501);
                var otherRes = hotel.ResName(3, 502);
                var cin = hotel.Cmd(1, "CIN", "101", resId: 501);
                // Room 0102 goes out as 102 in the CHECKIN message, so the leading zero is
                // dropped.
                var otherCin = hotel.Cmd(2, "CIN", "0102", guest: "Ayse Yilmaz", cout: "2026-12-14 09:05:00", resId: 502);
                var copy = hotel.Cmd(3, "COPY", "102", guest: "Ayse Yilmaz", cout: "2026-12-14 09:05:00", resId: 502);
                var delete = hotel.Cmd(4, "DELETECARD", "101", resId: 501);
                var read = hotel.Cmd(5, "READCARD", "", resId: 502);
                Assert.True(hotel.Start());
                hotel.RunLoop();

                // CardNo takes the Data lock that Wait already holds; C# locks are reentrant on
                // the same thread, so this does not block.
                Assert.True(hotel.Wait(() => hotel.CardNo(firstGuest) == "00000001" && hotel.CardNo(secondGuest) == "00000001"), hotel.Log);
                Assert.True(hotel.Wait(() => hotel.CardNo(otherRes) == "00000002"), hotel.Log);
                // The READCARD row shows the card contents in a message box, which is closed here
                // before all rows are expected to be done.
                string box = Hotel.CloseMessageBox(120);
                Assert.True(box != null, hotel.Log);
                Assert.Equal("Oda No: 102\r\n------------------\r\nGuest Name: Ayse Yilmaz\r\n------------------\r\nCheckIn Time: 2026.12.10 14:00\r\n"
                    + "------------------\r\nCheckOut Time:2026.12.14 09:05\r\n------------------\r\n", box);
                Assert.True(hotel.WaitDone());
                Assert.Equal(new[] { "OK", "OK", "OK", "OK", "OK" }, new[] { cin, otherCin, copy, delete, read }.Select(hotel.Response));
                Assert.Equal(new[]
                {
                    "<START><LOGIN><LOGIN_PASSWORD><END>",
                    "<START><CHECKIN><Ali Veli><101><2026.12.10 14:00><2026.12.13 12:00><1><1-2-3-4><END>",
                    "<START><CHECKIN><Ayse Yilmaz><102><2026.12.10 14:00><2026.12.14 09:05><1><1-2-3-4><END>",
                    "<START><COPY><Ayse Yilmaz><102><2026.12.10 14:00><2026.12.14 09:05><1><1-2-3-4><END>",
                    "<START><CHECKOUT><101><END>",
                    "<START><READALL><END>"
                }, encoder.Received);
                // After the CHECKOUT of 101, both card numbers of reservation 501 are cleared,
                // while 502's number has moved on to 00000003 through the later rows.
                Assert.Equal("", hotel.CardNo(firstGuest));
                Assert.Equal("", hotel.CardNo(secondGuest));
                Assert.Equal("00000003", hotel.CardNo(otherRes));

                // A new encoder on the same port leaves the program holding the dropped connection
                // of the old one.
                encoder.Stop();
                hotel.Encoder = new BrasscoEncoder(hotel.EncoderPort);
                // The first request goes out on the dropped connection unanswered, the next one fails to go out and is
                // reported; then the encoder is connected to again and the first one is sent there.
                var afterRestart = hotel.Cmd(6, "CIN", "101", resId: 501);
                var notSent = hotel.Cmd(7, "CIN", "103", resId: 503);
                Assert.True(hotel.WaitDone(150), hotel.Log);
                Assert.Equal("OK", hotel.Response(afterRestart));
                Assert.Equal("00000001", hotel.CardNo(firstGuest));
                Assert.StartsWith("Beklenmedik bir hata oluştu.Hata içeriği: ", hotel.Response(notSent));
            }
        }
    }
}

using Stubs;
using Xunit;

namespace KapiKart.Tests
{
    public class BrasscoTests
    {
        [Fact]
        public void BrasscoWritesTheCardNumbersTheEncoderGivesIntoResName()
        {
            using (var hotel = new Hotel("Brassco"))
            {
                var encoder = new BrasscoEncoder(hotel.EncoderPort);
                hotel.Encoder = encoder;
                var firstGuest = hotel.ResName(1, 501);
                var secondGuest = hotel.ResName(2, 501);
                var otherRes = hotel.ResName(3, 502);
                Assert.True(hotel.Start());
                hotel.RunLoop();

                var cin = hotel.Cmd(1, "CIN", "101", resId: 501);
                Assert.True(hotel.Settle(encoder));
                Assert.Equal("OK", hotel.Response(cin));
                Assert.Equal(encoder.Card[0], hotel.CardNo(firstGuest));
                Assert.Equal(encoder.Card[0], hotel.CardNo(secondGuest));

                var otherCin = hotel.Cmd(2, "CIN", "0102", guest: "Ayse Yilmaz", cout: "2026-12-14 09:05:00", resId: 502);
                Assert.True(hotel.Settle(encoder));
                Assert.Equal("OK", hotel.Response(otherCin));
                Assert.Equal(encoder.Card[0], hotel.CardNo(otherRes));
                Assert.NotEqual(hotel.CardNo(firstGuest), hotel.CardNo(otherRes));

                var copy = hotel.Cmd(3, "COPY", "102", guest: "Ayse Yilmaz", cout: "2026-12-14 09:05:00", resId: 502);
                Assert.True(hotel.Settle(encoder));
                Assert.Equal("OK", hotel.Response(copy));
                // A copy row stays pending while its answer is handled, so the loop may send it again and the
                // encoder's answers may reach the reader together: the card numbers follow each other then.
                Assert.Matches("^([0-9]{8})+$", hotel.CardNo(otherRes));
                Assert.EndsWith(encoder.Card[0], hotel.CardNo(otherRes));

                var delete = hotel.Cmd(4, "DELETECARD", "101", resId: 501);
                Assert.True(hotel.Settle(encoder));
                Assert.Equal("OK", hotel.Response(delete));
                Assert.Equal("", hotel.CardNo(firstGuest));
                Assert.Equal("", hotel.CardNo(secondGuest));

                var read = hotel.Cmd(5, "READCARD", "", resId: 502);
                string box = Hotel.CloseMessageBox();
                Assert.True(box != null, hotel.Log);
                Assert.StartsWith("Oda No: 102\r\n------------------\r\nGuest Name: Ayse Yilmaz\r\n------------------\r\nCheckIn Time: 2026.12.10 14:00\r\n"
                    + "------------------\r\nCheckOut Time:2026.12.14 09:05", box);
                Assert.True(hotel.WaitDone());
                Assert.Equal("OK", hotel.Response(read));
                Assert.Equal("<START><LOGIN><LOGIN_PASSWORD><END>", encoder.Received[0]);
                Assert.Contains("<START><CHECKIN><Ali Veli><101><2026.12.10 14:00><2026.12.13 12:00><1><1-2-3-4><END>", encoder.Received);
                Assert.Contains("<START><CHECKIN><Ayse Yilmaz><102><2026.12.10 14:00><2026.12.14 09:05><1><1-2-3-4><END>", encoder.Received);
                Assert.Contains("<START><COPY><Ayse Yilmaz><102><2026.12.10 14:00><2026.12.14 09:05><1><1-2-3-4><END>", encoder.Received);
                Assert.Contains("<START><CHECKOUT><101><END>", encoder.Received);
                Assert.Equal("<START><READALL><END>", encoder.Received[encoder.Received.Count - 1]);
            }
        }
    }
}

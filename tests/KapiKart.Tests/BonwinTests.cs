/*
 * Exercises the Bonwin brand through the real bwusbapi.dll driver. The test reads the card
 * straight from the encoder with st_rdkeycard to confirm what the program wrote, copied and
 * cancelled, and checks the message box the program shows for a read.
 */
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KapiKart.Tests
{
    public class BonwinTests
    {
        [DllImport("bwusbapi.dll")]
        private static extern int st_rdkeycard(int cardType, byte[] Buff);

        /// <summary>
        /// Returns the card text with trailing NULs removed, or null when st_rdkeycard returns
        /// nonzero, which after the delete below is the expected result.
        /// </summary>
        private static string CardOnEncoder()
        {
            var buff = new byte[94];
            return st_rdkeycard(7, buff) == 0 ? Encoding.ASCII.GetString(buff).TrimEnd('\0') : null;
        }

        [Fact]
        public void BonwinWritesReadsAndCancelsCardsThroughItsDriver()
        {
            using (var hotel = new Hotel("Bonwin"))
            {
                hotel.Config("Kapı Kilit", "Bonwin Card Type", "01");
                // Bonwin needs a six-digit room number: 010203 is accepted, while 305 below is
                // rejected with the error text as its response.
                var sixDigits = hotel.Cmd(1, "CIN", "010203");
                var shortRoom = hotel.Cmd(2, "CIN", "305", cin: "2026-12-11 09:05:00", cout: "2026-12-14 11:00:00");
                var read = hotel.Cmd(3, "READCARD", "");
                Assert.True(hotel.Start());
                hotel.RunLoop();

                Assert.Equal("\r\nRead data:01111111110102032026121312002026121014000", Hotel.CloseMessageBox());
                Assert.True(hotel.WaitDone());
                Assert.Equal("Kart Hazırlandı", hotel.Response(sixDigits));
                Assert.Equal("Oda numarası 6 haneli olmalıdır: 305", hotel.Response(shortRoom));
                Assert.Equal("OK", hotel.Response(read));

                var copy = hotel.Cmd(4, "COPY", "010203");
                Assert.True(hotel.WaitDone());
                Assert.Equal("Kart Hazırlandı", hotel.Response(copy));
                Assert.Equal("0111111111010203202612131200202612101400010203" + new string('0', 43), CardOnEncoder());

                var delete = hotel.Cmd(5, "DELETECARD", "010203");
                Assert.True(hotel.WaitDone());
                Assert.Equal("OK", hotel.Response(delete));
                Assert.Null(CardOnEncoder());

                // Deleting again finds an empty card, and the driver's error code is passed
                // through in the response.
                var blank = hotel.Cmd(6, "DELETECARD", "010203");
                Assert.True(hotel.WaitDone());
                Assert.Equal("Blank Card.Error Code:52", hotel.Response(blank));
            }
        }
    }
}

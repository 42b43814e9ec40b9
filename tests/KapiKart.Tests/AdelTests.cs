/*
 * Drives the Adel lock brand end to end. Five command rows are queued in the hotel data before
 * login, and the program's wait loop then runs them. The test checks the exact messages the Adel
 * encoder object received, in row order, and the RESPONSE written back to each row.
 */
using Stubs;
using Xunit;

namespace KapiKart.Tests
{
    public class AdelTests
    {
        [Fact]
        public void AdelConnectsToTheEncoderFrmMainHandsItAndEncodesEachCommand()
        {
            using (var hotel = new Hotel("Adel"))
            {
                var encoder = new AdelEncoder(hotel.EncoderPort);
                hotel.Encoder = encoder;
                var cin = hotel.Cmd(1, "CIN", "101", keyCount: "2");
                // An empty guest name still gives an empty N field, and the custom check-out
                // appears in the O field instead of the default one.
                var noName = hotel.Cmd(2, "CIN", "102", guest: "", cout: "2026-12-14 09:05:00");
                var copy = hotel.Cmd(3, "COPY", "102", guest: "", cout: "2026-12-14 09:05:00");
                var delete = hotel.Cmd(4, "DELETECARD", "101");
                var read = hotel.Cmd(5, "READCARD", "");
                Assert.True(hotel.Start());
                hotel.RunLoop();

                Assert.True(hotel.WaitDone());
                Assert.Equal(new[] { "0103I|R101|P00|NAli Veli|D202612101400|O202612131200|C2", "0103I|R102|P00|N|D202612101400|O202612140905|C",
                    "0103G|R102|N|D202612101400|O202612140905", "0000B|R101", "0103E" }, encoder.Received);
                Assert.Equal("OK", hotel.Response(cin));
                Assert.Equal("OK", hotel.Response(noName));
                Assert.Equal("OK", hotel.Response(copy));
                Assert.Equal("STX00000ETX", hotel.Response(delete));
                Assert.Equal("STX03010?R102?N?D202612101400?O202612140905ETX", hotel.Response(read));
            }
        }
    }
}

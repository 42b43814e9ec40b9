/*
 * Covers the Amadeus and Salto lock brands, which both talk to an AmadeusEncoder. Amadeus reaches
 * it through the configured encoder port. Salto reaches it through the address of a
 * HOTEL_ENCODER_DEVICE row whose ENCODERID matches the device id the loop runs with. Each test
 * queues rows, runs the loop, and compares the encoder's received messages and each row's
 * RESPONSE. The last test also replaces the PMS server mid-run to see the loop recover.
 */
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace KapiKart.Tests
{
    public class AmadeusSaltoTests
    {
        [Fact]
        public void AmadeusCarriesEachCommandToItsEncoder()
        {
            using (var hotel = new Hotel("Amadeus"))
            {
                var encoder = new AmadeusEncoder(hotel.EncoderPort);
                hotel.Encoder = encoder;
                var cin = hotel.Cmd(1, "CIN", "101");
                // With keyCount 2 the tag becomes CN2 instead of CN. The custom check-out is
                // packed as hour, minute, day, month and two-digit year, as in 0905141226.
                var twoCards = hotel.Cmd(2, "CIN", "102", cout: "2026-12-14 09:05:00", keyCount: "2");
                var copy = hotel.Cmd(3, "COPY", "102", cout: "2026-12-14 09:05:00");
                var read = hotel.Cmd(4, "READCARD", "");
                var delete = hotel.Cmd(5, "DELETECARD", "102");
                // Expected to fail with a NAK after the delete of 102, leaving the encoder's Card
                // null, as asserted below.
                var noCard = hotel.Cmd(6, "DELETECARD", "101");
                Assert.True(hotel.Start());
                hotel.RunLoop();

                Assert.True(hotel.WaitDone());
                Assert.Equal(new[] { "|CN|1||101||||6|||1200131226||||", "|CN2|1||102||||6|||0905141226||||",
                    "|CC|1||102||||6|||0905141226||||", "|LT|1|E|", "|CO|1|102|", "|CO|1|101|" }, encoder.Received);
                Assert.Equal("Kart Hazırlandı!", hotel.Response(cin));
                Assert.Equal("Kart Hazırlandı!", hotel.Response(twoCards));
                Assert.Equal("Kart Hazırlandı!", hotel.Response(copy));
                Assert.Contains("LT?1?E?102??0905141226?", hotel.Response(read));
                Assert.Equal("OK", hotel.Response(delete));
                Assert.Equal("Kart Silinemedi! NAK", hotel.Response(noCard));
                Assert.Null(encoder.Card);
            }
        }

        [Fact]
        public void SaltoWithoutWebServiceUsesTheEncoderThatTheDeviceIdNames()
        {
            using (var hotel = new Hotel("Salto"))
            {
                // Salto does not use EncoderPort. The encoder listens on its own free port and is
                // found only through the device row added below.
                int port = Hotel.FreePort();
                var encoder = new AmadeusEncoder(port);
                hotel.Encoder = encoder;
                ((JArray)hotel.Data["HOTEL_ENCODER_DEVICE"]).Add(new JObject { ["ID"] = 1, ["HOTELID"] = "1001", ["ENCODERID"] = "ENC1", ["IPADRESS"] = "127.0.0.1:" + port });
                // Salto messages carry both the check-in and the check-out stamp, so this row's
                // custom check-in appears where the other rows show the default one.
                var cin = hotel.Cmd(1, "CIN", "101", cin: "2026-12-10 09:05:00", device: "ENC1");
                var twoCards = hotel.Cmd(2, "CIN", "102", keyCount: "2", device: "ENC1");
                var copy = hotel.Cmd(3, "COPY", "102", device: "ENC1");
                var read = hotel.Cmd(4, "READCARD", "", device: "ENC1");
                // The phone value does not change the message, and the delete below goes out with
                // the CP tag rather than the CO tag used under Amadeus.
                var phone = hotel.Cmd(5, "CIN", "103", phone: "0532 123 45 67", device: "ENC1");
                var delete = hotel.Cmd(6, "DELETECARD", "103", device: "ENC1");
                Assert.True(hotel.Start());
                hotel.RunLoop("ENC1");

                Assert.True(hotel.WaitDone());
                Assert.Equal(new[] { "|CN|ENC1|E|101||||||0905101226|1200131226|||||1|", "|CN2|ENC1|E|102||||||1400101226|1200131226|||||1|",
                    "|CC|ENC1|E|102||||||1400101226|1200131226|||||1|", "|LT|ENC1|E|", "|CN|ENC1|E|103||||||1400101226|1200131226|||||1|", "|CP|ENC1|103|" },
                    encoder.Received);
                Assert.Equal("Kart Hazırlandı!", hotel.Response(cin));
                Assert.Equal("Kart Hazırlandı!", hotel.Response(twoCards));
                Assert.Equal("Kart Hazırlandı!", hotel.Response(copy));
                Assert.Contains("LT?ENC1?E?102?1400101226?1200131226?", hotel.Response(read));
                Assert.Equal("Kart Hazırlandı!", hotel.Response(phone));
                Assert.Equal("OK", hotel.Response(delete));
            }
        }

        [Fact]
        public void LoopLogsInAgainAndGoesOnPastAFailedRow()
        {
            using (var hotel = new Hotel("Amadeus"))
            {
                hotel.Encoder = new AmadeusEncoder(hotel.EncoderPort);
                // A check-in value that is not a date makes this row fail with the generic error
                // text, and the loop must still go on to the next row.
                var noDate = hotel.Cmd(1, "CIN", "101", cin: "tarih yok");
                var next = hotel.Cmd(2, "CIN", "102");
                Assert.True(hotel.Start());
                hotel.RunLoop();
                Assert.True(hotel.WaitDone());
                Assert.StartsWith("Beklenmedik bir hata oluştu.Hata içeriği: ", hotel.Response(noDate));
                Assert.Equal("Kart Hazırlandı!", hotel.Response(next));

                // A fresh PmsApi on the same port and data forgets the old login token. The new
                // row only completes if the loop logs in again, which the log line confirms.
                hotel.Pms.Stop();
                hotel.Pms = new PmsApi(hotel.Data, hotel.Port);
                var afterRestart = hotel.Cmd(3, "DELETECARD", "102");
                Assert.True(hotel.WaitDone());
                Assert.Equal("OK", hotel.Response(afterRestart));
                Assert.Contains("LoginToken yenilendi.", hotel.Log);
            }
        }
    }
}

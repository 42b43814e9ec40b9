using System.Collections.Generic;
using Stubs;
using Xunit;

namespace KapiKart.Tests
{
    public class SaltoPhoneTests
    {
        /// <summary>
        /// The password holds &amp; and +, so any change to it on the way shows up at the token
        /// step.
        /// </summary>
        private static SaltoWebService Start(Hotel hotel)
        {
            int port = Hotel.FreePort();
            hotel.Config("DOORLOCK", "Salto Web Service Url", "http://127.0.0.1:" + port);
            hotel.Config("DOORLOCK", "Salto Api User Name", "kapikart");
            hotel.Config("DOORLOCK", "Salto Api Password", "gizli&1+2");
            hotel.Encoder = new AmadeusEncoder(hotel.EncoderPort);
            var service = new SaltoWebService(port, "kapikart", "gizli&1+2");
            hotel.Service = service;
            Assert.True(hotel.Start());
            return service;
        }

        [Fact]
        public void PhoneKeysAndCheckOutGoThroughSaltosWebService()
        {
            using (var hotel = new Hotel("Salto"))
            {
                var service = Start(hotel);
                var cin = hotel.Cmd(1, "CIN", "101", phone: "0532 123 45 67");
                var copy = hotel.Cmd(2, "COPY", "101", phone: "0533 765 43 21");
                var delete = hotel.Cmd(3, "DELETECARD", "101");
                hotel.RunLoop();

                Assert.True(hotel.WaitDone());
                Assert.Equal("OK", hotel.Response(cin));
                Assert.Equal("OK", hotel.Response(copy));
                Assert.Equal("OK", hotel.Response(delete));
                // Every command gets a new token first. Phone numbers lose the leading 0 and
                // spaces and get +90: "0532 123 45 67" becomes "+905321234567".
                Assert.Equal(new[] { "token for kapikart: given", "/rpc/DoHotelCheckInByJustINMobile room 101 phone +905321234567: done",
                    "token for kapikart: given", "/rpc/EditGuestCopyKeyByJustINMobile room 101 phone +905337654321: done",
                    "token for kapikart: given", "/rpc/DoHotelCheckOut room 101: done" }, service.Received);
                Assert.Empty(service.Rooms);
            }
        }

        [Fact]
        public void RefusedPhoneKeysTellWhy()
        {
            using (var hotel = new Hotel("Salto"))
            {
                var service = Start(hotel);
                // Room 102 is already occupied in the stub before the CIN arrives.
                service.Rooms["102"] = new List<string> { "+905320000000" };
                var noPhone = hotel.Cmd(1, "CIN", "201", phone: "telefon yok");
                var occupied = hotel.Cmd(2, "CIN", "102", phone: "0532 123 45 67");
                hotel.RunLoop();

                Assert.True(hotel.WaitDone());
                // The bad number is refused before any call: Received holds only the calls for
                // 102.
                Assert.Equal("Telefon numarası formatı geçersiz! Telefon numarası: telefon yok", hotel.Response(noPhone));
                Assert.Equal("Room 102 is already checked in.", hotel.Response(occupied));
                // Salto's own error text becomes the row's response.
                Assert.Equal(new[] { "token for kapikart: given", "/rpc/DoHotelCheckInByJustINMobile: Room 102 is already checked in." }, service.Received);
            }
        }
    }
}

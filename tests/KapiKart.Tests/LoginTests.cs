using Xunit;

namespace KapiKart.Tests
{
    public class LoginTests
    {
        [Fact]
        public void HotelUserLogsInAndReadsTheHotelConfiguration()
        {
            using (var hotel = new Hotel("Amadeus"))
            {
                Assert.True(hotel.Start());
                Assert.True(hotel.Form.Islogin);
                Assert.Equal("Amadeus", hotel.Form.ReadExeIni("1001", "EASYPMS", "DOORLOCK", "Lock Brand", ""));
                Assert.Equal("0", hotel.Form.ReadExeIni("1001", "EASYPMS", "Kapı Kilit", "Salto Aktif", "0"));
            }
        }

        [Fact]
        public void WrongPasswordDoesNotLogIn()
        {
            using (var hotel = new Hotel("Amadeus"))
            {
                Assert.False(hotel.Start("yanlis"));
                Assert.False(hotel.Form.Islogin);
            }
        }
    }
}

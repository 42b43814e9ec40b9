/*
 * Checks a good login and the hotel configuration it reads, a wrong password, and an unreachable
 * server. It also checks an unknown lock brand, and cancelling the login dialog of a FrmMain run
 * as an application.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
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
                // ReadExeIni is expected to give back its default here, since no HotelConfig row
                // has this key.
                Assert.Equal("0", hotel.Form.ReadExeIni("1001", "EASYPMS", "Kapı Kilit", "Salto Aktif", "0"));
            }
        }

        [Fact]
        public void WrongPasswordOrUnreachablePmsDoesNotLogInAndQuotesAreSentAsTyped()
        {
            using (var hotel = new Hotel("Amadeus"))
            {
                Assert.False(hotel.Start("yanlis"));
                Assert.False(hotel.Form.Islogin);
                ((JArray)hotel.Data["Users"]).Add(new JObject { ["Tenant"] = "1001", ["Usercode"] = "on\"ur", ["Password"] = "12\\34" });
                Assert.True(hotel.Form.login("1001", "on\"ur", "12\\34"));

                // With the server stopped, login returns false and logs the HTTP error instead of
                // throwing.
                hotel.Pms.Stop();
                Assert.False(hotel.Form.login("1001", "resepsiyon", "1234"));
                Assert.Contains("Http Post Error: ", hotel.Log);
            }
        }

        [Fact]
        public void AnUnknownLockBrandIsLoggedAndEndsTheLoop()
        {
            using (var hotel = new Hotel("Yok"))
            {
                Assert.True(hotel.Start());
                hotel.RunLoop();
                Assert.True(hotel.Wait(() => hotel.Log.Contains("Kapı kilit markası bulunamadı: Yok")));
            }
        }

        [Fact]
        public void VazgecInTheLoginDialogEndsTheProgram()
        {
            // Without Hotel's login, FrmMain shows its own login dialog; clicking cancel must end
            // Application.Run so the thread can be joined.
            var program = new Thread(() => Application.Run(new FrmMain())) { IsBackground = true };
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            Form login = Hotel.OpenForm(f => f is FrmLogin, 20);
            Assert.NotNull(login);
            login.Invoke(new Action(login.CancelButton.PerformClick));
            Assert.True(program.Join(30000));
        }
    }
}

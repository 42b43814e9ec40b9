using System;
using System.Threading;
using System.Windows.Forms;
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

        [Fact]
        public void VazgecInTheLoginDialogEndsTheProgram()
        {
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

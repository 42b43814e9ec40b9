/*
 * Covers the KaleKilit brand through the real LevelLock.dll. The first test expects the loop to
 * stop at the licence check before touching any row. The second calls CardWrite, CardRead and
 * CardDelete on a KaleKilit object directly, feeding them the command table wrapped as a result
 * set. It then checks card numbers, responses, log lines, and the blank card left behind.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using KapiKart.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace KapiKart.Tests
{
    public class KaleKilitTests
    {
        [DllImport("LevelLock.dll")]
        private static extern short LV3_ReadCardInfo(short lang, ref byte CardType, byte[] CardInfo);

        [Fact]
        public void TheLicenceRefusalStopsTheLoopBeforeAnyRow()
        {
            using (var hotel = new Hotel("KaleKilit"))
            {
                var cin = hotel.Cmd(1, "CIN", "101", lockNo: "1101", resId: 501);
                Assert.True(hotel.Start());
                hotel.RunLoop();

                // The loop logs the LV3_SetAuthCode return value and its message, and the row is
                // left unprocessed.
                Assert.True(hotel.Wait(() => hotel.Log.Contains("Bağlantı sağlanamadı...")));
                Assert.Contains("LV3_SetAuthCode: 36", hotel.Log);
                Assert.Contains("Unmatched Authorized Code", hotel.Log);
                Assert.Equal("0", (string)cin["SUCCESS"]);
            }
        }

        [Fact]
        public void CardCodeBehindTheLicenceCheck()
        {
            using (var hotel = new Hotel("KaleKilit"))
            {
                var guest = hotel.ResName(501, 501);
                var write = hotel.Cmd(1, "CIN", "101", lockNo: "1101", resId: 501);
                var noLock = hotel.Cmd(2, "CIN", "102", resId: 502);
                var read = hotel.Cmd(3, "READCARD", "");
                var delete = hotel.Cmd(4, "DELETECARD", "101");
                ((JArray)hotel.Data["HOTEL_ROOM"]).Add(new JObject { ["HOTELID"] = "1001", ["LOCKNO"] = "1101", ["ROOMNO"] = "101" });
                Assert.True(hotel.Start());
                var log = new TextBox();
                var kaleKilit = new KaleKilit { WriteLog = log, ENDPOINTURL = "http://127.0.0.1:" + hotel.Port + "/" };
                Assert.True(kaleKilit.login("1001", "resepsiyon", "1234"));
                // The card methods take a row index into the first result set, so indexes 0 to 3
                // are the four Cmd rows in order.
                var rows = new JObject { ["ResultSets"] = new JArray { hotel.Data["HOTEL_INTERFACE_CMD"] } };

                kaleKilit.CardWrite(rows, 0, false);
                Assert.Equal("0000001", hotel.CardNo(guest));
                Assert.Equal("Kart Hazırlandı", hotel.Response(write));

                // The row with no lock is still marked done even though no card was written.
                kaleKilit.CardWrite(rows, 1, false);
                Assert.Contains("102 Nolu Oda Kapı Kilit Oda Tanımlarında Yok!", log.Text);
                Assert.Equal("1", (string)noLock["SUCCESS"]);

                // CardRead waits on its message box, so it runs on another thread while this one
                // closes the box and then joins.
                var reader = new Thread(() => kaleKilit.CardRead(rows, 2));
                reader.Start();
                Assert.Equal("Oda No: 101\r\n------------------\r\nCheckIn Time: 2026-12-10 14:00\r\n------------------\r\nCheckOut Time:2026-12-13 12:15\r\n"
                    + "------------------\r\nLock No: 1101", Hotel.CloseMessageBox());
                reader.Join();
                Assert.Equal("OK", hotel.Response(read));

                kaleKilit.CardDelete(rows, 3);
                Assert.Equal("OK", hotel.Response(delete));
                var info = new byte[100];
                byte cardType = 1;
                LV3_ReadCardInfo(0, ref cardType, info);
                Assert.Equal("Blank Card", Encoding.ASCII.GetString(info).TrimEnd('\0'));
            }
        }
    }
}

/*
 * Checks that the Wolfer brand runs the program named in Credentials.txt, read from the current
 * directory, once per check-in row. The script at that path writes each call's arguments as a line
 * of Interface.args, which the test compares.
 */
using System;
using System.IO;
using Xunit;

namespace KapiKart.Tests
{
    public class WolferTests
    {
        [Fact]
        public void WolferStartsTheInterfaceThatCredentialsNames()
        {
            string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Interface.sh"));
            string received = Path.Combine(Path.GetDirectoryName(stub), "Interface.args");
            string folder = Path.Combine(Path.GetTempPath(), "kapikart-wolfer");
            string current = Environment.CurrentDirectory;
            Directory.CreateDirectory(folder);
            // The first three lines match the hotel's login user, and the sixth line names the
            // program to start.
            File.WriteAllText(Path.Combine(folder, "Credentials.txt"), "1001\nresepsiyon\n1234\n\n\n" + stub + "\n");
            File.Delete(received);
            try
            {
                using (var hotel = new Hotel("Wolfer"))
                {
                    var cin = hotel.Cmd(1, "CIN", "101", resId: 501);
                    var noName = hotel.Cmd(2, "CIN", "102", guest: "", cout: "2026-12-14 09:05:00", resId: 502);
                    // Set only once the Hotel is built, and restored in finally, so later tests
                    // keep their working directory.
                    Environment.CurrentDirectory = folder;
                    Assert.True(hotel.Start());
                    hotel.RunLoop();

                    Assert.True(hotel.WaitDone());
                    Assert.True(hotel.Wait(() => File.Exists(received) && File.ReadAllLines(received).Length == 2));
                    // Spaces are removed from names, an empty name becomes NoName, dates are
                    // written day first, and the reservation id comes last.
                    Assert.Equal(new[] { "101 Operator AliVeli 10.12.2026 13.12.2026 12:00 501", "102 Operator NoName 10.12.2026 14.12.2026 09:05 502" },
                        File.ReadAllLines(received));
                    Assert.Equal("OK", hotel.Response(cin));
                    Assert.Equal("OK", hotel.Response(noName));
                }
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
        }
    }
}

// Starts KapiKart's stand-ins from a data file: the PMS API, and the encoder of the file's "Lock Brand".
// Usage: Stubs.exe <data file> <PMS API port>
using System;
using System.IO;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var data = PmsApi.Parse(File.ReadAllText(args.Length > 0 ? args[0] : "hotel.json"));
            int port = args.Length > 1 ? int.Parse(args[1]) : 4001;
            new PmsApi(data, port);
            Console.WriteLine("PMS API stand-in: http://127.0.0.1:" + port + "/");
            string brand = PmsApi.Config(data, "DOORLOCK", "Lock Brand");
            string encoderPort = PmsApi.Config(data, "Kapı Kart", "Server Port");
            if (brand == "Amadeus" || brand == "Salto")
            {
                new AmadeusEncoder(int.Parse(encoderPort));
            }
            if (brand == "Salto" && PmsApi.Config(data, "DOORLOCK", "Salto Web Service Url") != "")
            {
                new SaltoWebService(new Uri(PmsApi.Config(data, "DOORLOCK", "Salto Web Service Url")).Port,
                    PmsApi.Config(data, "DOORLOCK", "Salto Api User Name"), PmsApi.Config(data, "DOORLOCK", "Salto Api Password"));
            }
            if (brand == "Adel")
            {
                new AdelEncoder(int.Parse(encoderPort));
            }
            if (brand == "Brassco")
            {
                new BrasscoEncoder(int.Parse(encoderPort));
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

/*
 * Builds each test's world: an in-memory hotel database in JSON, a PmsApi server on a free
 * loopback port, and a FrmMain created on one shared window thread. Tests add rows with Config,
 * Cmd and ResName, then call Start, which starts the server and logs in. RunLoop runs the
 * program's command loop on a background thread, and Wait or WaitDone poll the rows. Data is
 * shared by the test, the server and the program, so row reads and writes here go through lock
 * (Data).
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using KapiKart;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KapiKart.Tests
{
    // One hotel of the PMS stand-in on a free port of 127.0.0.1, and the program's FrmMain logged in to it.
    public sealed class Hotel : IDisposable
    {
        /// <summary>
        /// Starts with one login user and empty tables that the helpers fill; the order of
        /// HotelConfig matters because RunLoop takes the lock brand from its first entry.
        /// </summary>
        public readonly JObject Data = PmsApi.Parse(@"{ ""Users"": [ { ""Tenant"": ""1001"", ""Usercode"": ""resepsiyon"", ""Password"": ""1234"" } ],
            ""HotelConfig"": [], ""HOTEL_INTERFACE_CMD"": [], ""RES_NAME"": [], ""HOTEL_ENCODER_DEVICE"": [], ""HOTEL_ROOM"": [] }");
        public readonly int Port = FreePort();
        public readonly int EncoderPort = FreePort();
        public PmsApi Pms;
        public TcpDevice Encoder;
        public HttpDevice Service;
        public FrmMain Form;
        private Thread loop;

        // As in the program, the windows belong to one thread that pumps their messages.
        private static readonly Control Window = StartWindowThread();

        /// <summary>
        /// Creates a control on a new STA thread and forces its handle so Invoke can marshal to
        /// that thread. It then signals the waiting caller and pumps messages with Application.Run.
        /// Returning before the handle exists would make the first Invoke throw.
        /// </summary>
        private static Control StartWindowThread()
        {
            Control window = null;
            var created = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                window = new Control();
                window.Handle.ToString();
                created.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            created.WaitOne();
            return window;
        }

        public Hotel(string brand)
        {
            Config("DOORLOCK", "Lock Brand", brand);
            Config("Kapı Kart", "Server Ip", "127.0.0.1");
            Config("Kapı Kart", "Server Port", EncoderPort.ToString());
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port, which is read back and released for
        /// the caller to bind.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Config(string section, string key, string value)
        {
            ((JArray)Data["HotelConfig"]).Add(new JObject { ["HOTELID"] = "1001", ["PROGNAME"] = "EASYPMS", ["SECTIONSTR"] = section, ["KEYSTR"] = key, ["CURRENTVALUE"] = value });
        }

        /// <summary>
        /// Adds one pending row, with SUCCESS 0 and an empty RESPONSE, and returns that same
        /// object, so the test can later read what the program writes into it. Unless overridden,
        /// every row gets the same stay and guest.
        /// </summary>
        public JObject Cmd(int id, string cmdType, string room, string cin = "2026-12-10 14:00:00", string cout = "2026-12-13 12:00:00", string guest = "Ali Veli", string keyCount = "", string phone = "", string lockNo = "", int resId = 0, string device = "1")
        {
            var row = new JObject { ["ID"] = id, ["HOTELID"] = "1001", ["RESID"] = resId, ["ROOMNO"] = room, ["LOCKNO"] = lockNo, ["GUESTNAME"] = guest, ["CIN"] = cin, ["COUT"] = cout,
                ["KEYCOUNT"] = keyCount, ["INTERFACENAME"] = device, ["CMDTYPE"] = cmdType, ["CMD"] = "", ["SUCCESS"] = 0, ["RESPONSE"] = "", ["PHONE"] = phone };
            lock (Data) ((JArray)Data["HOTEL_INTERFACE_CMD"]).Add(row);
            return row;
        }

        public JObject ResName(int id, int resId)
        {
            var row = new JObject { ["ID"] = id, ["HOTELID"] = "1001", ["RESID"] = resId, ["CARDNO"] = "" };
            lock (Data) ((JArray)Data["RES_NAME"]).Add(row);
            return row;
        }

        public string CardNo(JObject resName)
        {
            lock (Data) return (string)resName["CARDNO"];
        }

        // Closes the message box that the program shows, and returns its text.
        public static string CloseMessageBox(int seconds = 60)
        {
            Form box = OpenForm(f => f.GetType().Name == "MessageBoxForm", seconds);
            if (box == null)
            {
                return null;
            }
            // Reads the private msgbox_text field by reflection, then closes the box through
            // Invoke on the thread that owns it.
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Invoke(new Action(box.Close));
            return text;
        }

        // The first open window that matches, once one is open, or null when the time is up.
        public static Form OpenForm(Func<Form, bool> match, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                // OpenForms is copied to an array first, since other threads may open or close
                // windows while it is being searched.
                Form form = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(match);
                if (form != null)
                {
                    return form;
                }
                Thread.Sleep(200);
            }
            return null;
        }

        public bool Start(string password = "1234")
        {
            Pms = new PmsApi(Data, Port);
            Properties.Settings.Default["ENDPOINTURL"] = "http://127.0.0.1:" + Port + "/";
            Window.Invoke(new Action(() =>
            {
                Form = new FrmMain();
                // Forcing the log box's handle on the window thread lets later Invoke calls from
                // Log reach it.
                LogBox.Handle.ToString();
            }));
            Form.UserCode = "resepsiyon";
            Form.Password = password;
            return Form.login("1001", "resepsiyon", password);
        }

        public void RunLoop(string deviceId = "")
        {
            // The first HotelConfig entry is the lock brand, because the constructor always adds
            // it before anything else.
            Form.ClassName = (string)Data["HotelConfig"][0]["CURRENTVALUE"];
            Form.DeviceId = deviceId;
            loop = new Thread(() =>
            {
                try
                {
                    // Errors that end the loop, including the abort from Dispose, are caught so
                    // the background thread just ends.
                    Form.KartYazWaitMode();
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true };
            loop.Start();
        }

        public string Response(JObject row)
        {
            lock (Data) return (string)row["RESPONSE"];
        }

        private TextBox LogBox
        {
            get { return (TextBox)typeof(FrmMain).GetField("txtLog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form); }
        }

        public string Log
        {
            get { return (string)LogBox.Invoke(new Func<string>(() => LogBox.Text)); }
        }

        // Waits until every command row is done (SUCCESS=1), or the time is up.
        public bool WaitDone(int seconds = 60)
        {
            // SUCCESS is cast to string, so a numeric 1 and a string "1" both count. An empty
            // command table counts as done at once.
            return Wait(() => Data["HOTEL_INTERFACE_CMD"].All(r => (string)r["SUCCESS"] == "1"), seconds);
        }

        /// <summary>
        /// Checks done every 200 ms while holding the Data lock, so each check sees rows that no
        /// other holder of that lock is changing. Returns false once the given seconds pass.
        /// </summary>
        public bool Wait(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                lock (Data)
                {
                    if (done()) return true;
                }
                Thread.Sleep(200);
            }
            return false;
        }

        public void Dispose()
        {
            if (loop != null) loop.Abort();
            // Mono can lose that abort while HttpWebRequest waits, and a loop that goes on logging deadlocks the X11
            // windows of the next tests: with its window gone, the loop ends at its next log line.
            if (Form != null) Window.Invoke(new Action(Form.Dispose));
            if (Pms != null) Pms.Stop();
            if (Encoder != null) Encoder.Stop();
            if (Service != null) Service.Stop();
        }
    }
}

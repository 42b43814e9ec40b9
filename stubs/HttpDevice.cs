// What the HTTP stand-ins share: a listener on 127.0.0.1 that answers each request on the thread pool.
// Every answer closes its connection: HttpListener drops a keep-alive connection after about 15 s idle,
// and HttpWebRequest may send the next POST on it just then, which the program sees as a failed post.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public abstract class HttpDevice
    {
        private readonly HttpListener listener = new HttpListener();

        protected HttpDevice(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        protected abstract string Answer(HttpListenerRequest request, string body, ref int status);

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int status = 200;
            string answer;
            try
            {
                answer = Answer(context.Request, new StreamReader(context.Request.InputStream).ReadToEnd(), ref status);
            }
            catch (Exception e)
            {
                status = 400;
                answer = new JObject { ["Success"] = false, ["Message"] = e.Message }.ToString(Formatting.None);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.KeepAlive = false;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the stand-in was stopped, or the program went away, while the answer was made
            }
        }
    }
}

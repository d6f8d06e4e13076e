// Firebase Cloud Messaging's stand-in: an outside push server, not rebuilt. It listens on an
// address of this machine, takes the legacy send posts that DALTATO.Firebase.FirebaseNotification
// sends (registration_ids, data), answers in the shape NotificationResponseModel reads, one result
// per registration id, and keeps every post it received for a test to read. The program never
// starts it; tests and tries do (`dotnet run --project stubs/Fcm -- http://127.0.0.1:5090/`).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fcm
{
    public class FcmServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private long _messageId;

        /// <summary>
        /// Every post received, in order, as its JSON body.
        /// </summary>
        public ConcurrentQueue<JObject> Received { get; } = new ConcurrentQueue<JObject>();

        /// <param name="prefix">The address to listen on, e.g. http://127.0.0.1:5090/.</param>
        public FcmServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var message = JObject.Parse(body);
            Received.Enqueue(message);

            var ids = message["registration_ids"]?.Values<string>().ToList() ?? new System.Collections.Generic.List<string>();
            var reply = new
            {
                multicast_id = DateTime.UtcNow.Ticks,
                success = ids.Count,
                failure = 0,
                canonical_ids = 0,
                results = ids.Select(id => new { message_id = "0:" + System.Threading.Interlocked.Increment(ref _messageId) }).ToList()
            };
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new FcmServer(args.Length > 0 ? args[0] : "http://127.0.0.1:5090/"))
            {
                Console.WriteLine("FCM stand-in listening; press Enter to stop.");
                Console.ReadLine();
                foreach (var message in server.Received)
                {
                    Console.WriteLine(message.ToString(Formatting.None));
                }
            }
        }
    }
}

// Replacement for the analytics server, which can't be had. Start: mono BriviroServer.exe <prefix> <folder>,
// e.g. http://127.0.0.1:50318/ data. A POST to event, monitor or channel whose body is JSON is appended as
// one line to <folder>/<endpoint>.jsonl, printed and answered 200; malformed JSON gets 400, any other path 404.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BriviroServer
{
    internal static class Program
    {
        private static readonly string[] Endpoints = { "event", "monitor", "channel" };

        private static void Main(string[] args)
        {
            var prefix = args[0];
            var folder = args[1];
            Directory.CreateDirectory(folder);
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on " + prefix + ", writing to " + Path.GetFullPath(folder));
            while (true)
            {
                var context = listener.GetContext();
                var endpoint = context.Request.Url.AbsolutePath.Substring(new Uri(prefix).AbsolutePath.Length);
                context.Response.StatusCode = Answer(context.Request, endpoint, folder);
                context.Response.Close();
            }
        }

        private static int Answer(HttpListenerRequest request, string endpoint, string folder)
        {
            if (request.HttpMethod != "POST" || !Endpoints.Contains(endpoint))
            {
                return 404;
            }
            string line;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                try
                {
                    line = JToken.Parse(reader.ReadToEnd()).ToString(Formatting.None);
                }
                catch (JsonReaderException)
                {
                    return 400;
                }
            }
            File.AppendAllText(Path.Combine(folder, endpoint + ".jsonl"), line + "\n");
            Console.WriteLine(endpoint + ": " + line);
            return 200;
        }
    }
}

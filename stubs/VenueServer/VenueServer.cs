// Stand-in for the store's servers, for local runs and tests: an HttpListener on 127.0.0.1 that
// answers the download/account web service (SOAP 1.1, DownloadService.cs) and the browse web service
// (BrowseService.cs), and serves static files (media, box art, update manifest, logos, store pages)
// from a folder with Content-Length and Range.
// Usage: VenueServer <port> [folder]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace VenueServer
{
    public partial class VenueServer
    {
        public const string Ns = "http://www.cinemanow.com/api/";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        public DownloadService Download = new DownloadService();
        HttpListener listener;
        string folder;

        public static void Main(string[] args)
        {
            new VenueServer().Start(int.Parse(args[0]), args.Length > 1 ? args[1] : ".");
            Console.WriteLine("Listening on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port, string folder)
        {
            this.folder = folder;
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(delegate()
            {
                try
                {
                    while (true)
                        ThreadPool.QueueUserWorkItem(Handle, listener.GetContext());
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Handle(object state)
        {
            HttpListenerContext ctx = (HttpListenerContext)state;
            try
            {
                if (ctx.Request.Url.AbsolutePath.EndsWith("/RealTimeBrowse.asmx"))
                    BrowseSoap(ctx);
                else if (ctx.Request.HttpMethod == "POST")
                    Soap(ctx, Download);
                else
                    ServeFile(ctx);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            finally
            {
                ctx.Response.Close();
            }
        }

        /// <summary>
        /// Calls the service method named by the body's element. Its parameters are filled from the
        /// body's child elements by name, except: user (the signed-in account of the header's
        /// AuthToken; refused with a fault when missing), device (the header's DestinationUniqueID)
        /// and host (this server's base URL).
        /// </summary>
        void Soap(HttpListenerContext ctx, object service)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(ctx.Request.InputStream);
            XmlElement op = (XmlElement)doc.GetElementsByTagName("Body", SoapNs)[0].FirstChild;
            XmlNode token = doc.SelectSingleNode("//*[local-name()='AuthToken']");
            XmlNode device = doc.SelectSingleNode("//*[local-name()='DestinationUniqueID']");
            object result;
            try
            {
                MethodInfo method = service.GetType().GetMethod(op.LocalName);
                if (method == null)
                    throw new ArgumentException("Unknown operation " + op.LocalName);
                result = method.Invoke(service, method.GetParameters().Select(p =>
                {
                    if (p.Name == "user")
                    {
                        string user = Download.UserOf(token == null ? null : token.InnerText);
                        if (user == null)
                            throw new UnauthorizedAccessException("Not signed in");
                        return user;
                    }
                    if (p.Name == "device")
                        return device == null ? "" : device.InnerText;
                    if (p.Name == "host")
                        return "http://" + ctx.Request.Url.Authority;
                    XmlElement arg = op[p.Name, Ns];
                    if (arg == null)
                        return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
                    if (p.ParameterType.IsEnum)
                        return Enum.Parse(p.ParameterType, arg.InnerText);
                    return Convert.ChangeType(arg.InnerText, p.ParameterType);
                }).ToArray());
            }
            catch (Exception ex)
            {
                Exception e = ex is TargetInvocationException ? ex.InnerException : ex;
                Reply(ctx, 500, w =>
                {
                    w.WriteStartElement("soap", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "soap:" + (e is UnauthorizedAccessException ? "Client" : "Server"));
                    w.WriteElementString("faultstring", e.Message);
                    w.WriteEndElement();
                });
                return;
            }
            Reply(ctx, 200, w =>
            {
                w.WriteStartElement(op.LocalName + "Response", Ns);
                if (result != null)
                    Serializer(op.LocalName, result.GetType()).Serialize(w, result);
                w.WriteEndElement();
            });
        }

        static Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        static XmlSerializer Serializer(string op, Type type)
        {
            lock (serializers)
            {
                XmlSerializer s;
                if (!serializers.TryGetValue(op, out s))
                    serializers[op] = s = new XmlSerializer(type, new XmlRootAttribute(op + "Result") { Namespace = Ns });
                return s;
            }
        }

        static void Reply(HttpListenerContext ctx, int status, Action<XmlWriter> body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            MemoryStream buffer = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(buffer))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                body(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            ctx.Response.ContentLength64 = buffer.Length;
            buffer.WriteTo(ctx.Response.OutputStream);
        }

        void ServeFile(HttpListenerContext ctx)
        {
            string path = Path.Combine(folder, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/'));
            if (!File.Exists(path))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            using (FileStream file = File.OpenRead(path))
            {
                long start = 0, end = file.Length - 1;
                string range = ctx.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    string[] r = range.Substring(6).Split('-');
                    start = long.Parse(r[0]);
                    if (r[1].Length > 0)
                        end = Math.Min(end, long.Parse(r[1]));
                    if (start > end)
                    {
                        ctx.Response.StatusCode = 416;
                        return;
                    }
                    ctx.Response.StatusCode = 206;
                    ctx.Response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", start, end, file.Length));
                }
                ctx.Response.AddHeader("Accept-Ranges", "bytes");
                ctx.Response.ContentLength64 = end - start + 1;
                file.Position = start;
                byte[] buffer = new byte[65536];
                for (long left = end - start + 1; left > 0; )
                {
                    int n = file.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    ctx.Response.OutputStream.Write(buffer, 0, n);
                    left -= n;
                }
            }
        }
    }
}

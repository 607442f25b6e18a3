// Stand-in for the Ixrodor licence server (the real one cannot be had here).
// It answers the SerialNumberValidator SOAP call on this machine only (http://127.0.0.1:<port>/,
// port from IXRODOR_LICENSE_SERVER_PORT or a free one) and always refuses with a SOAP fault.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Ixrodor.Stubs
{
    public sealed class LicenseServerStandIn : IDisposable
    {
        public const string Refusal = "Serial number refused by the licence server stand-in.";
        private const string Fault =
            "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault>" +
            "<faultcode>s:Client</faultcode><faultstring xml:lang=\"en-US\">" + Refusal + "</faultstring>" +
            "</s:Fault></s:Body></s:Envelope>";

        private readonly HttpListener _listener = new HttpListener();

        public Uri Address { get; }

        public LicenseServerStandIn()
        {
            string port = Environment.GetEnvironmentVariable("IXRODOR_LICENSE_SERVER_PORT");
            if (string.IsNullOrEmpty(port))
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
                probe.Stop();
            }
            Address = new Uri("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add(Address.ToString());
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream)) reader.ReadToEnd();
                byte[] body = Encoding.UTF8.GetBytes(Fault);
                context.Response.StatusCode = 500;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}

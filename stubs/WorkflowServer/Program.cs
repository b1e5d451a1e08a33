// Stands in for the workflow server's published workflows (SD.ChangeManagementSimple,
// SD.IncidentManagementSimple, SD.MonitorMigratedIncidents) and for a remediation callback
// service, so the components can run here. It answers their SOAP 1.1 calls on 127.0.0.1 and
// keeps in memory what it was told.
//
// Usage: dotnet run --project stubs/WorkflowServer [-- PORT]
//   port: first argument, else WORKFLOWSTANDIN_PORT, else 18080.
// Endpoints (path matched case-insensitively):
//   POST /SD.ChangeManagementSimple/ChangeManagement.asmx
//   POST /SD.IncidentManagementSimple/IncidentManagement.asmx
//   POST /SD.MonitorMigratedIncidents/Hd6MigrationService.asmx
//   POST /RemediationCallback/Callback.asmx      (any operation is recorded)
//   GET  /state[?service=NAME]                    (XML dump of what was recorded)

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace WorkflowServer
{
    public static class Program
    {
        private const int DefaultPort = 18080;
        private static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(false);

        public static async Task<int> Main(string[] args)
        {
            string? setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("WORKFLOWSTANDIN_PORT");
            int port = DefaultPort;
            if (!string.IsNullOrWhiteSpace(setting) &&
                (!int.TryParse(setting, NumberStyles.None, CultureInfo.InvariantCulture, out port) || port < 1 || port > 65535))
            {
                Console.Error.WriteLine("invalid port: " + setting);
                return 2;
            }

            var store = new WorkflowStore();
            List<ServiceInfo> services = Services.Create(store);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + ": " + e.Message);
                return 1;
            }

            Console.WriteLine("listening on 127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture));

            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync().ConfigureAwait(false);
                _ = Task.Run(() => HandleSafely(context, services, store));
            }
        }

        private static void HandleSafely(HttpListenerContext context, List<ServiceInfo> services, WorkflowStore store)
        {
            try
            {
                Handle(context, services, store);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error handling " + context.Request.HttpMethod + " " + context.Request.Url + ": " + e);
                try
                {
                    Send(context.Response, 500, "text/plain; charset=utf-8", Utf8NoBom.GetBytes("internal error: " + e.Message));
                }
                catch (Exception)
                {
                    // The client may be gone already.
                }
            }
        }

        private static void Handle(HttpListenerContext context, List<ServiceInfo> services, WorkflowStore store)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url!.AbsolutePath;
            string method = request.HttpMethod.ToUpperInvariant();

            if (string.Equals(path, "/state", StringComparison.OrdinalIgnoreCase) && method == "GET")
            {
                string? filter = request.QueryString["service"];
                string xml = store.Dump(services, filter).ToString();
                Send(context.Response, 200, "text/xml; charset=utf-8", Utf8NoBom.GetBytes(xml + "\n"));
                return;
            }

            ServiceInfo? service = services.FirstOrDefault(s => string.Equals(s.Path, path, StringComparison.OrdinalIgnoreCase));
            if (service == null)
            {
                Send(context.Response, 404, "text/plain; charset=utf-8", Utf8NoBom.GetBytes("not found: " + path + "\n"));
                return;
            }

            // No HTTP method check is made for a service path, so a GET or a ?wsdl request reads
            // an empty body. XDocument.Parse then throws, and HandleSafely answers with a
            // plain-text 500. An ASMX service is different: for a GET it serves its help page, and
            // for ?wsdl it serves its WSDL.
            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8, true))
            {
                body = reader.ReadToEnd();
            }

            string envelopeNamespace = SoapRequest.Soap11;

            string operation = "?";
            try
            {
                SoapRequest soap = SoapRequest.Parse(body, request.Headers["SOAPAction"]);
                envelopeNamespace = soap.EnvelopeNamespace;
                operation = soap.OperationName;
                byte[] answer = service.Handle(soap, store);
                Console.WriteLine("POST " + service.Path + " " + operation + " -> 200");
                Send(context.Response, 200, SoapWriter.ContentType(), answer);
            }
            catch (SoapFaultException fault)
            {
                Console.WriteLine("POST " + service.Path + " " + operation + " -> 500 fault: " + fault.Message);
                Send(context.Response, 500, SoapWriter.ContentType(),
                    SoapWriter.Fault(envelopeNamespace, fault.Message));
            }
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
            response.Close();
        }
    }
}

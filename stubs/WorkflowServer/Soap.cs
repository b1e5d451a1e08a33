// Stands in for the workflow server's published workflows (and a remediation callback service),
// so the components can run here. This file reads and writes the SOAP messages.

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace WorkflowServer
{
    /// <summary>An error that is answered with a SOAP fault (HTTP 500).</summary>
    public sealed class SoapFaultException : Exception
    {
        public SoapFaultException(string message) : base(message)
        {
        }
    }

    /// <summary>A SOAP request as received: version, SOAPAction and the operation element.</summary>
    public sealed class SoapRequest
    {
        public const string Soap11 = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        private SoapRequest(string envelopeNamespace, string? soapAction, XElement operation)
        {
            EnvelopeNamespace = envelopeNamespace;
            SoapAction = soapAction;
            Operation = operation;
        }

        /// <summary>Soap11; the answer uses the same.</summary>
        public string EnvelopeNamespace { get; }

        /// <summary>SOAPAction without its quotes; null when none was sent.</summary>
        public string? SoapAction { get; }

        /// <summary>The first element inside soap:Body (the wrapper element of a wrapped literal call).</summary>
        public XElement Operation { get; }

        public string OperationName => Operation.Name.LocalName;

        public string OperationNamespace => Operation.Name.NamespaceName;

        public static SoapRequest Parse(string body, string? soapActionHeader)
        {
            XDocument doc = XDocument.Parse(body, LoadOptions.PreserveWhitespace);

            XElement? envelope = doc.Root;
            string envNs = envelope!.Name.NamespaceName;
            XElement? bodyElement = envelope.Element(XName.Get("Body", envNs));
            XElement? operation = bodyElement?.Elements().FirstOrDefault();

            string? action = Unquote(soapActionHeader);

            return new SoapRequest(envNs, action, operation!);
        }

        private static string? Unquote(string? value)
        {
            if (value == null) return null;
            string v = value.Trim();
            if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"') v = v.Substring(1, v.Length - 2);
            return v;
        }

        /// <summary>
        /// The child element of the operation with this local name (any namespace, case-sensitive as
        /// XmlSerializer is); null when absent, as XmlSerializer leaves out a null parameter that is not nillable.
        /// </summary>
        public XElement? Parameter(string name) =>
            Operation.Elements().FirstOrDefault(e => e.Name.LocalName == name);

        public static bool IsNil(XElement? e) =>
            e == null || string.Equals((string?)e.Attribute(Xsi + "nil"), "true", StringComparison.Ordinal);

        /// <summary>
        /// A copy of an element of the request that keeps the prefixed namespace declarations in
        /// scope where it was received (e.g. xmlns:xsi; not the envelope's), so its XML reads as it
        /// was sent.
        /// </summary>
        public static XElement Detach(XElement e)
        {
            var copy = new XElement(e);
            foreach (XElement ancestor in e.Ancestors())
            {
                foreach (XAttribute a in ancestor.Attributes())
                {
                    if (a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.Xmlns && copy.Attribute(a.Name) == null &&
                        a.Value != Soap11)
                    {
                        copy.Add(new XAttribute(a.Name, a.Value));
                    }
                }
            }
            return copy;
        }

        /// <summary>The text of a simple-typed parameter; null when absent or xsi:nil.</summary>
        public static string? Text(XElement? e) => IsNil(e) ? null : e!.Value;

        /// <summary>The text of a child element of a complex parameter (e.g. the ticket's SessionId); null when absent or xsi:nil.</summary>
        public static string? ChildText(XElement? parent, string localName)
        {
            if (parent == null) return null;
            return Text(parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName));
        }
    }

    /// <summary>Writes SOAP answers the way an ASMX service does for wrapped literal operations.</summary>
    public static class SoapWriter
    {
        private static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(false);

        public static string ContentType() =>
            "text/xml; charset=utf-8";

        /// <summary>
        /// &lt;{op}Response xmlns="{ns}"&gt; holding the given content (e.g. &lt;{op}Result&gt;…), inside an envelope.
        /// </summary>
        public static byte[] Response(string envelopeNamespace, string serviceNamespace, string operation, params XNode[] content)
        {
            XNamespace ns = serviceNamespace;
            XElement response = new XElement(ns + (operation + "Response"), new XAttribute("xmlns", serviceNamespace), content);
            return Envelope(envelopeNamespace, response);
        }

        /// <summary>&lt;{op}Result&gt;text&lt;/{op}Result&gt; in the service namespace.</summary>
        public static XElement StringResult(string serviceNamespace, string operation, string value)
        {
            XNamespace ns = serviceNamespace;
            return new XElement(ns + (operation + "Result"), value);
        }

        /// <summary>&lt;{op}Result&gt; holding the members of a TrackingIDAndProcessID.</summary>
        public static XElement TrackingResult(string serviceNamespace, string operation, string trackingId, string processId)
        {
            XNamespace ns = serviceNamespace;
            return new XElement(ns + (operation + "Result"),
                new XElement(ns + "WorkflowTrackingID", trackingId),
                new XElement(ns + "ProcessID", processId));
        }

        public static byte[] Fault(string envelopeNamespace, string message)
        {
            XNamespace soap = envelopeNamespace;
            XElement fault = new XElement(soap + "Fault",
                new XElement("faultcode", "soap:Client"),
                new XElement("faultstring", message),
                new XElement("detail"));
            return Envelope(envelopeNamespace, fault);
        }

        private static byte[] Envelope(string envelopeNamespace, XElement bodyContent)
        {
            XNamespace soap = envelopeNamespace;
            XElement envelope = new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", envelopeNamespace),
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XElement(soap + "Body", bodyContent));

            using var stream = new MemoryStream();
            var settings = new XmlWriterSettings { Encoding = Utf8NoBom, Indent = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                new XDocument(new XDeclaration("1.0", "utf-8", null), envelope).Save(writer);
            }
            return stream.ToArray();
        }
    }
}

// Stands in for the workflow server's published workflows (and a remediation callback service),
// so the components can run here. This file keeps, in memory, what the stand-in was told.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace WorkflowServer
{
    /// <summary>One call made against a started process (a ruleset call) or to the callback service.</summary>
    public sealed class RecordedCall
    {
        public RecordedCall(string service, string operation, string? soapAction, string operationNamespace)
        {
            Service = service;
            Operation = operation;
            SoapAction = soapAction;
            OperationNamespace = operationNamespace;
            At = DateTime.UtcNow;
        }

        public string Service { get; }
        public string Operation { get; }
        public string? SoapAction { get; }
        public string OperationNamespace { get; }
        public DateTime At { get; }

        /// <summary>Name and text of each simple parameter (null text = absent or xsi:nil).</summary>
        public List<KeyValuePair<string, string?>> Parameters { get; } = new List<KeyValuePair<string, string?>>();

        /// <summary>Complex parameters (e.g. a CabVote) as received.</summary>
        public List<XElement> Elements { get; } = new List<XElement>();

        /// <summary>The process it was matched to, if any.</summary>
        public WorkflowProcess? Process { get; set; }

        /// <summary>What the call was matched on (e.g. "sessionId = tracking id").</summary>
        public string? MatchedBy { get; set; }

        public XElement ToXml()
        {
            var e = new XElement("call",
                new XAttribute("service", Service),
                new XAttribute("operation", Operation),
                new XAttribute("namespace", OperationNamespace),
                new XAttribute("at", At.ToString("o", CultureInfo.InvariantCulture)));
            if (SoapAction != null) e.Add(new XAttribute("soapAction", SoapAction));
            if (Process != null)
            {
                e.Add(new XAttribute("processId", Process.ProcessId), new XAttribute("trackingId", Process.TrackingId));
            }
            if (MatchedBy != null) e.Add(new XAttribute("matchedBy", MatchedBy));
            foreach (var p in Parameters) e.Add(ParameterXml(p));
            foreach (var x in Elements) e.Add(new XElement("element", new XElement(x)));
            return e;
        }

        internal static XElement ParameterXml(KeyValuePair<string, string?> p)
        {
            var e = new XElement("parameter", new XAttribute("name", p.Key));
            if (p.Value == null) e.Add(new XAttribute("nil", "true"));
            else e.Value = p.Value;
            return e;
        }
    }

    /// <summary>A started workflow process, as the stand-in keeps it.</summary>
    public sealed class WorkflowProcess
    {
        public WorkflowProcess(string service, string kind, string trackingId, string processId, string startedBy, XElement? ticket)
        {
            Service = service;
            Kind = kind;
            TrackingId = trackingId;
            ProcessId = processId;
            StartedBy = startedBy;
            Ticket = ticket;
            StartedAt = DateTime.UtcNow;
        }

        public string Service { get; }

        /// <summary>"change", "incident" or "hd6migration".</summary>
        public string Kind { get; }
        public string TrackingId { get; }
        public string ProcessId { get; }

        /// <summary>The operation that started it.</summary>
        public string StartedBy { get; }
        public DateTime StartedAt { get; }

        /// <summary>The ticket element as received (null when it was absent or xsi:nil).</summary>
        public XElement? Ticket { get; }

        /// <summary>Other parameters given with the ticket (e.g. NSAddress for an HD6 migration).</summary>
        public List<KeyValuePair<string, string?>> Parameters { get; } = new List<KeyValuePair<string, string?>>();

        /// <summary>Ruleset calls recorded against this process.</summary>
        public List<RecordedCall> Calls { get; } = new List<RecordedCall>();

        public string? TicketField(string localName) => SoapRequest.ChildText(Ticket, localName);

        public XElement ToXml()
        {
            var e = new XElement("process",
                new XAttribute("service", Service),
                new XAttribute("kind", Kind),
                new XAttribute("trackingId", TrackingId),
                new XAttribute("processId", ProcessId),
                new XAttribute("startedBy", StartedBy),
                new XAttribute("startedAt", StartedAt.ToString("o", CultureInfo.InvariantCulture)));
            foreach (var p in Parameters) e.Add(RecordedCall.ParameterXml(p));
            e.Add(Ticket == null
                ? new XElement("ticket", new XAttribute("nil", "true"))
                : new XElement("ticket", new XElement(Ticket)));
            foreach (var c in Calls)
            {
                XElement call = c.ToXml();
                // The process is the parent here; repeating it on each call adds nothing.
                call.Attribute("processId")?.Remove();
                call.Attribute("trackingId")?.Remove();
                e.Add(call);
            }
            return e;
        }
    }

    /// <summary>All that the stand-in was told, kept in memory until the program ends.</summary>
    public sealed class WorkflowStore
    {
        private readonly object _gate = new object();
        private readonly List<WorkflowProcess> _processes = new List<WorkflowProcess>();
        private readonly List<RecordedCall> _unmatchedCalls = new List<RecordedCall>();
        private readonly List<RecordedCall> _callbacks = new List<RecordedCall>();
        private readonly Dictionary<string, int> _counters = new Dictionary<string, int>(StringComparer.Ordinal);

        /// <summary>
        /// Starts a process: the next process id for the prefix (CM-1, IM-1, HD6-1 …) and the given
        /// tracking id, or a new GUID when none is given.
        /// </summary>
        public WorkflowProcess Start(string service, string kind, string processIdPrefix, string? trackingId, string startedBy,
            XElement? ticket, IEnumerable<KeyValuePair<string, string?>>? parameters = null)
        {
            lock (_gate)
            {
                _counters.TryGetValue(processIdPrefix, out int n);
                n++;
                _counters[processIdPrefix] = n;
                string tracking = string.IsNullOrEmpty(trackingId) ? Guid.NewGuid().ToString() : trackingId!;
                var process = new WorkflowProcess(service, kind, tracking, processIdPrefix + "-" + n.ToString(CultureInfo.InvariantCulture),
                    startedBy, ticket == null ? null : SoapRequest.Detach(ticket));
                if (parameters != null) process.Parameters.AddRange(parameters);
                _processes.Add(process);
                return process;
            }
        }

        /// <summary>
        /// Records a ruleset call against the first process of this service whose tracking id,
        /// process id or ticket field (in that order of the keys) equals one of the keys; kept as
        /// unmatched when none does.
        /// </summary>
        public void RecordRulesetCall(RecordedCall call, params (string what, string? value)[] keys)
        {
            lock (_gate)
            {
                foreach (var (what, value) in keys)
                {
                    if (string.IsNullOrEmpty(value)) continue;
                    foreach (WorkflowProcess p in _processes.Where(p => p.Service == call.Service))
                    {
                        string? hit = null;
                        if (string.Equals(p.TrackingId, value, StringComparison.OrdinalIgnoreCase)) hit = "tracking id";
                        else if (string.Equals(p.ProcessId, value, StringComparison.OrdinalIgnoreCase)) hit = "process id";
                        else if (value == p.TicketField("SessionId")) hit = "ticket SessionId";
                        else if (value == p.TicketField("ProcessId")) hit = "ticket ProcessId";
                        if (hit != null)
                        {
                            call.Process = p;
                            call.MatchedBy = what + " = " + hit;
                            p.Calls.Add(call);
                            return;
                        }
                    }
                }
                _unmatchedCalls.Add(call);
            }
        }

        public void RecordCallback(RecordedCall call)
        {
            lock (_gate)
            {
                _callbacks.Add(call);
            }
        }

        /// <summary>
        /// The recorded state as XML; when a filter is given only the service whose name, workflow
        /// name or path contains it (case-insensitive) is shown.
        /// </summary>
        public XDocument Dump(IEnumerable<ServiceInfo> services, string? filter)
        {
            lock (_gate)
            {
                var root = new XElement("state");
                foreach (ServiceInfo s in services)
                {
                    if (!string.IsNullOrEmpty(filter) && !s.Matches(filter!)) continue;
                    var se = new XElement("service",
                        new XAttribute("name", s.Name),
                        new XAttribute("path", s.Path),
                        new XAttribute("namespace", s.Namespace));
                    foreach (WorkflowProcess p in _processes.Where(p => p.Service == s.Name)) se.Add(p.ToXml());
                    foreach (RecordedCall c in _unmatchedCalls.Where(c => c.Service == s.Name))
                    {
                        XElement ce = c.ToXml();
                        ce.Name = "unmatchedCall";
                        se.Add(ce);
                    }
                    foreach (RecordedCall c in _callbacks.Where(c => c.Service == s.Name)) se.Add(c.ToXml());
                    root.Add(se);
                }
                return new XDocument(root);
            }
        }
    }
}

// Stands in for the workflow server's published workflows (and a remediation callback service),
// so the components can run here. This file holds the services and their operations.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WorkflowServer
{
    /// <summary>One stand-in web service: its path, XML namespace and operations.</summary>
    public sealed class ServiceInfo
    {
        public ServiceInfo(string name, string workflow, string path, string ns, bool anyOperation,
            Dictionary<string, Func<SoapRequest, XNode[]>> operations)
        {
            Name = name;
            Workflow = workflow;
            Path = path;
            Namespace = ns;
            AnyOperation = anyOperation;
            Operations = operations;
        }

        public string Name { get; }

        /// <summary>The published workflow it stands in for (first path segment).</summary>
        public string Workflow { get; }
        public string Path { get; }

        /// <summary>XML namespace of the operations; each SOAPAction is this followed by the operation name.</summary>
        public string Namespace { get; }

        /// <summary>True for the callback service: every operation name and namespace is accepted and recorded.</summary>
        public bool AnyOperation { get; }

        /// <summary>Operation name to handler; a handler returns the content of the {op}Response element.</summary>
        public Dictionary<string, Func<SoapRequest, XNode[]>> Operations { get; }

        public bool Matches(string filter) =>
            Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 ||
            Workflow.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 ||
            Path.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// Handles one call: checks the operation the way an ASMX service routes it (an unknown
        /// one is a SoapFaultException), runs it and returns the whole answer.
        /// </summary>
        public byte[] Handle(SoapRequest request, WorkflowStore store)
        {
            if (AnyOperation)
            {
                RecordCallback(request, store);
                return SoapWriter.Response(request.EnvelopeNamespace, request.OperationNamespace, request.OperationName);
            }

            string op = request.OperationName;
            // The handler is picked only by the local name of the first element inside soap:Body.
            // The SOAPAction header and the namespace of that element are not compared with
            // Namespace, and the header shows up only in the fault text. An ASMX service is
            // different: by default it routes a call by its SOAPAction header.
            if (!Operations.TryGetValue(op, out var handler))
            {
                throw new SoapFaultException("Server did not recognize the value of HTTP Header SOAPAction: " +
                    (request.SoapAction ?? "") + " (operation element " + op + " is not an operation of " + Workflow + ").");
            }
            return SoapWriter.Response(request.EnvelopeNamespace, Namespace, op, handler(request));
        }

        private void RecordCallback(SoapRequest request, WorkflowStore store)
        {
            var call = new RecordedCall(Name, request.OperationName, request.SoapAction, request.OperationNamespace);
            foreach (XElement child in request.Operation.Elements())
            {
                if (child.HasElements) call.Elements.Add(SoapRequest.Detach(child));
                else call.Parameters.Add(new KeyValuePair<string, string?>(child.Name.LocalName, SoapRequest.Text(child)));
            }
            store.RecordCallback(call);
        }
    }

    /// <summary>The stand-in services and what each operation does.</summary>
    public static class Services
    {
        public const string ChangeNamespace = "urn:SD.ChangeManagementSimple/";
        public const string IncidentNamespace = "urn:SD.IncidentManagementSimple/";
        public const string Hd6Namespace = "urn:SD.MonitorMigratedIncidents/";
        public const string CallbackNamespace = "http://tempuri.org/";

        // Parameter element names, in the order the proxies declare them.
        private static readonly string[] Hd6Parameters =
            { "MigratedTicket", "NSAddress", "NSUseHTTPS", "NSUserName", "NSPassword", "NSDomain", "CloseCodes" };

        public static List<ServiceInfo> Create(WorkflowStore store)
        {
            return new List<ServiceInfo>
            {
                Change(store),
                Incident(store),
                Hd6Migration(store),
                new ServiceInfo("RemediationCallback", "RemediationCallback", "/RemediationCallback/Callback.asmx",
                    CallbackNamespace, true, new Dictionary<string, Func<SoapRequest, XNode[]>>()),
            };
        }

        private static ServiceInfo Change(WorkflowStore store)
        {
            const string name = "ChangeManagement";
            const string ns = ChangeNamespace;
            var ops = new Dictionary<string, Func<SoapRequest, XNode[]>>(StringComparer.Ordinal)
            {
                ["InvokeOnCabVoteCastRuleset"] = r =>
                {
                    XElement? vote = r.Parameter("vote");
                    var call = new RecordedCall(name, r.OperationName, r.SoapAction, r.OperationNamespace);
                    if (SoapRequest.IsNil(vote)) call.Parameters.Add(new KeyValuePair<string, string?>("vote", null));
                    else call.Elements.Add(SoapRequest.Detach(vote!));
                    store.RecordRulesetCall(call,
                        ("vote WorkflowTrackingId", SoapRequest.ChildText(vote, "WorkflowTrackingId")),
                        ("vote TicketNumber", SoapRequest.ChildText(vote, "TicketNumber")));
                    return Array.Empty<XNode>();
                },
            };
            AddSubmitOperations(ops, store, name, ns, "SubmitChangeTicket", "ticket", "change", "CM");
            return new ServiceInfo(name, "SD.ChangeManagementSimple", "/SD.ChangeManagementSimple/ChangeManagement.asmx", ns, false, ops);
        }

        private static ServiceInfo Incident(WorkflowStore store)
        {
            const string name = "IncidentManagement";
            const string ns = IncidentNamespace;
            var ops = new Dictionary<string, Func<SoapRequest, XNode[]>>(StringComparer.Ordinal)
            {
                ["InvokeOnTicketEditedRuleset"] = r =>
                {
                    string? sessionId = SoapRequest.Text(r.Parameter("sessionId"));
                    var call = new RecordedCall(name, r.OperationName, r.SoapAction, r.OperationNamespace);
                    call.Parameters.Add(new KeyValuePair<string, string?>("sessionId", sessionId));
                    store.RecordRulesetCall(call, ("sessionId", sessionId));
                    return Array.Empty<XNode>();
                },
            };
            AddSubmitOperations(ops, store, name, ns, "SubmitIncident", "incident", "incident", "IM");
            return new ServiceInfo(name, "SD.IncidentManagementSimple", "/SD.IncidentManagementSimple/IncidentManagement.asmx", ns, false, ops);
        }

        /// <summary>
        /// {submit}AndReturnPID starts a process with a new tracking id and answers it with the
        /// process id; {submit}WithWorkflowTrackingID starts one under the given tracking id and answers that.
        /// </summary>
        private static void AddSubmitOperations(Dictionary<string, Func<SoapRequest, XNode[]>> ops, WorkflowStore store,
            string name, string ns, string submit, string ticketParameter, string kind, string prefix)
        {
            ops[submit + "AndReturnPID"] = r =>
            {
                XElement? ticket = r.Parameter(ticketParameter);
                WorkflowProcess p = store.Start(name, kind, prefix, null, r.OperationName, SoapRequest.IsNil(ticket) ? null : ticket);
                return new XNode[] { SoapWriter.TrackingResult(ns, r.OperationName, p.TrackingId, p.ProcessId) };
            };
            ops[submit + "WithWorkflowTrackingID"] = r =>
            {
                string? trackingId = SoapRequest.Text(r.Parameter("workflowTrackingID"));
                XElement? ticket = r.Parameter(ticketParameter);
                WorkflowProcess p = store.Start(name, kind, prefix, trackingId, r.OperationName, SoapRequest.IsNil(ticket) ? null : ticket);
                return new XNode[] { SoapWriter.StringResult(ns, r.OperationName, p.TrackingId) };
            };
        }

        private static ServiceInfo Hd6Migration(WorkflowStore store)
        {
            const string name = "Hd6Migration";
            const string ns = Hd6Namespace;
            var ops = new Dictionary<string, Func<SoapRequest, XNode[]>>(StringComparer.Ordinal)
            {
                ["SubmitHd6MigrationTicket"] = r =>
                {
                    XElement? ticket = r.Parameter(Hd6Parameters[0]);
                    var parameters = Hd6Parameters
                        .Select(p => new KeyValuePair<string, string?>(p, SoapRequest.Text(r.Parameter(p))))
                        .Skip(1)
                        .ToList();
                    WorkflowProcess p = store.Start(name, "hd6migration", "HD6", null, r.OperationName,
                        SoapRequest.IsNil(ticket) ? null : ticket, parameters);
                    return new XNode[] { SoapWriter.StringResult(ns, r.OperationName, p.TrackingId) };
                },
            };
            return new ServiceInfo(name, "SD.MonitorMigratedIncidents", "/SD.MonitorMigratedIncidents/Hd6MigrationService.asmx", ns, false, ops);
        }
    }
}

/*
 * Sends process-reporting records to a reporting storage gateway and reads process relationships
 * back from it. For each write, BoxObject turns the record into XML bytes. BuildActionMessage then
 * wraps those bytes in a Message whose attributes carry the container action and the session ID,
 * and the message goes to the proxy's PerformContainerAction with the same session ID.
 * Relationships are saved or deleted one at a time, while a permission is sent as a one-element
 * array under the Create action. Reads go straight to the proxy and come back as a List.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.ExecutionEngine;
using LogicBase.Ensemble.Core;

namespace Alvovio.ServiceDesk.Im.Core
{
    public class ProcessReportingServiceFacade
    {
        private readonly ReportingStorageGatewayService _proxy;

        public ProcessReportingServiceFacade(ReportingStorageGatewayService proxy)
        {
            _proxy = proxy;
        }

        #region Public Methods

        public void SaveProcessRelationship(string sessionId, ReportProcessRelationship relationship)
        {
            _proxy.PerformContainerAction(sessionId, BuildActionMessage(sessionId, ContainerAction.Save, BoxObject(relationship), null));
        }

        public void DeleteProcessRelationship(string sessionId, ReportProcessRelationship relationship)
        {
            _proxy.PerformContainerAction(sessionId, BuildActionMessage(sessionId, ContainerAction.Delete, BoxObject(relationship), null));
        }

        public void SaveProcessPermission(string sessionId, ReportLogProcessPermission permission)
        {
            // The permission is boxed as an array, and an array is not a BaseReport, so BoxObject
            // builds its serializer for the array's own type.
            _proxy.PerformContainerAction(sessionId, BuildActionMessage(sessionId, ContainerAction.Create, BoxObject(new [] { permission }), null));
        }

        public List<ReportProcessRelationship> ListProcessRelationshipsForTrackingId(string sessionId, string processTrackingId)
        {
            // The proxy's array is copied into a new list, so callers can change the list without
            // touching the array itself.
            var relationships = _proxy.GetProcessRelationships(sessionId, processTrackingId);

            // We should not filter inactive Relationship Objects here.
            // Because some uses like Inbox still rely on this layer the retrieve all the relationship records. Its the responsibility of Client side code to filter inactive Relationship Objects
            return new List< ReportProcessRelationship>(relationships);
        }

        #endregion

        #region Protected Methods

        protected static string GetExecutionContextID()
        {
            // Takes the ID from the outermost execution context running on the calling thread, not
            // from any session ID passed in.
            var topLevelContext = AbstractExecutionEngine.GetTopLevelContextFromThread();
            return topLevelContext.ID;
        }

        protected Message BuildActionMessage(string sessionId, ContainerAction action, object @object, StringKVP<object>[] extraKeys)
        {
            var message = new Message();

            var attributes = new List<ExchangeAttribute>(new[]
        {
            new ExchangeAttribute() { Key = "Action", Value = action },
            new ExchangeAttribute() { Key = "EnsembleSessionID", Value = sessionId }
        });

            message.Attributes = attributes.ToArray();

            // extraKeys may be null. When it is given, each pair is appended after the Action and
            // EnsembleSessionID attributes in array order, so a repeated key is added again rather
            // than replacing the earlier one.
            if (extraKeys != null)
            {
                foreach (var kvp in extraKeys)
                {
                    attributes.Add(new ExchangeAttribute() { Key = kvp.Name, Value = kvp.Value });
                }
            }

            // The array is built again here so that it includes any extra keys appended above.
            message.Attributes = attributes.ToArray();
            message.PayLoad = @object;
            return message;
        }

        protected static byte[] BoxObject(object ensembleObject)
        {
            // the ReportLogActivity inherits from the type BaseReport and so the inherited 
            // Namespace of the XML type must be explicitly declared within the container
            // for Ensemble to operate correctly
            var serializer = ensembleObject is BaseReport
                                ? new XmlSerializer(typeof(BaseReport), "http://transparentlogic.com/ensemble")
                                : new XmlSerializer(ensembleObject.GetType(), "http://transparentlogic.com/ensemble");

            using (var memoryStream = new MemoryStream())
            {
                serializer.Serialize(memoryStream, ensembleObject);
                // ToArray copies the written bytes out before the using block disposes the stream.
                return memoryStream.ToArray();
            }
        }

        #endregion
    }
}

/*
 * Sends process reporting data to the reporting storage gateway through the proxy given at
 * construction, which is the only state the class holds. Each write method turns its payload into
 * XML bytes with BoxObject, then wraps them in a Message from BuildActionMessage tagged with the
 * container action and session id. It passes that message, with the same session id, to
 * PerformContainerAction. Relationships go as single objects under CreateUpdate or Delete, while a
 * permission goes as a one-element array under Reconcile. Reading relationships calls the gateway
 * directly and copies the result into a new list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LogicBase.Core.Ensemble;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.ExecutionEngine;
using LogicBase.Ensemble.Core;

namespace Alvovio.ServiceDesk.Cm.Core {
    public class ProcessReportingServiceFacade {
        private readonly ReportingStorageGatewayService _proxy;

        /// <summary>
        /// The proxy must not be null, since every method calls through it and none checks it.
        /// </summary>
        public ProcessReportingServiceFacade(ReportingStorageGatewayService proxy) {
            _proxy = proxy;
        }

        #region Ensemble messages to the reporting collector

        public void SaveProcessRelationship(
            string sessionId,
            ReportProcessRelationship relationship
        ) {
            _proxy.PerformContainerAction(
                sessionId,
                this.BuildActionMessage(
                    sessionId,
                    ContainerAction.CreateUpdate,
                    BoxObject(
                        relationship
                    ),
                    null
                )
            );
        }

        public void DeleteProcessRelationship(
            string sessionId,
            ReportProcessRelationship relationship
        ) {
            _proxy.PerformContainerAction(
                sessionId,
                this.BuildActionMessage(
                    sessionId,
                    ContainerAction.Delete,
                    BoxObject(
                        relationship
                    ),
                    null
                )
            );
        }

        public void SaveProcessPermission(
            string sessionId,
            ReportLogProcessPermission permission
        ) {
            // Boxing the array makes the serializer use the ReportLogProcessPermission[] runtime
            // type, not the single-object form that the relationship methods send.
            _proxy.PerformContainerAction(
                sessionId,
                this.BuildActionMessage(
                    sessionId,
                    ContainerAction.Reconcile,
                    BoxObject(
                        new[] { permission }
                    ),
                    null
                )
            );
        }

        public List<ReportProcessRelationship> ListProcessRelationshipsForTrackingId(
            string sessionId,
            string processTrackingId
        ) {
            return new List<ReportProcessRelationship>(
                _proxy.GetProcessRelationships(
                    sessionId,
                    processTrackingId
                )
            );
        }

        #endregion Ensemble messages to the reporting collector

        #region Utility methods

        /// <summary>
        /// Reads the ID of the top-level execution context attached to the calling thread.
        /// </summary>
        protected static string GetExecutionContextID() {
            TLExecutionContext executionContext =
                AbstractExecutionEngine.GetTopLevelContextFromThread();
            return executionContext.ID;
        }

        // Build's a simple ensemble message, setting action, ensemble session, and any extra values into the message attributes
        protected Message BuildActionMessage(string sessionId,
            ContainerAction action,
            object @object,
            StringKVP<object>[] extraKeys
        ) {
            Message message = new Message();
            // Action and EnsembleSessionID are always the first two attributes, and any extra keys
            // are appended after them in array order.
            List<ExchangeAttribute> attributes = new List<ExchangeAttribute>(new[] {
                    new ExchangeAttribute {Key = "Action", Value = action},
                    new ExchangeAttribute {Key = "EnsembleSessionID", Value = sessionId}
                }
            );

            message.Attributes = attributes.ToArray();
            // The public methods here pass null, so their messages carry only those two
            // attributes.
            if( extraKeys != null ) {
                foreach( StringKVP<object> pair in extraKeys ) {
                    attributes.Add( new ExchangeAttribute {Key = pair.Name, Value = pair.Value} );
                }
            }
            message.Attributes = attributes.ToArray();
            message.PayLoad = @object;
            return message;
        }

        protected static byte[] BoxObject(
            object ensembleObject
        ) {
            // A null argument fails here, because the is-test yields false and GetType then throws
            // NullReferenceException. Every other object that is not a BaseReport, such as the
            // permission array, is serialized by its runtime type, and both branches use the same
            // default namespace.
            XmlSerializer xmlSerializer =
                ensembleObject is BaseReport ?
                    //so that the base report subs are properly boxed
                    new XmlSerializer(
                        typeof( BaseReport ),
                        "http://transparentlogic.com/ensemble"
                    ) : new XmlSerializer(
                        ensembleObject.GetType(),
                        "http://transparentlogic.com/ensemble"
                    );
            using( MemoryStream stream = new MemoryStream() ) {
                xmlSerializer.Serialize(
                    stream,
                    ensembleObject
                );
                // ToArray copies the written bytes out before the using block disposes the stream.
                return stream.ToArray();
            }
        }

        #endregion Utility methods
    }
}

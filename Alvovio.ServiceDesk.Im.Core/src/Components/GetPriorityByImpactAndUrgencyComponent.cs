/*
 * Looks up a priority for an impact and urgency pair in a rule action mapping held by a remote
 * rules service. DoRun gets a RulesDataService proxy and fetches every value of the mapping named
 * by MappingId for the current session. It then picks the first entry whose Key1 matches Impact
 * and whose Key2 matches Urgency, ignoring surrounding spaces and case. The matched Value, or null
 * when no entry matches, is written to PriorityVariable. The stream methods persist all four
 * settings after the base state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ProcessManager.WebServiceProxies.RulesDataService;
using Alvovio.ServiceDesk.Im.Core.Properties;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Get Priority by Impact and Urgency")]
    public class GetPriorityByImpactAndUrgencyComponent : IncidentProcessComponent
    {
        /// <summary>
        /// The three inputs are string-typed values, resolved against the data on each run through
        /// GetString.
        /// </summary>
        private VariableOrValueDataType _mappingId = new VariableOrValueDataType(typeof (string));
        private VariableOrValueDataType _impact = new VariableOrValueDataType(typeof (string));
        private VariableOrValueDataType _urgency = new VariableOrValueDataType(typeof (string)); 
        private string _priorityVariable = "CalculatedPriority";

        /// <summary>
        /// The id of the rule action mapping to look the priority up in.
        /// A value that can be a literal or a variable.
        /// You can bind a variable to the component by binding the property with the name
        /// and a '$' sign. For instance, $SelectVariable
        /// </summary>
        [VariableType(typeof (string), false, false)]
        [VariableOrValueNotEmptyRule]
        [Category("Input")]
        [PropertyIndex(0)]
        public VariableOrValueDataType MappingId
        {
            get { return _mappingId; }
            set { _mappingId = value; }
        }

        /// <summary>
        /// Compared with each mapping entry's Key1 after both sides are trimmed, and without regard
        /// to case, so " high " matches "High".
        /// </summary>
        [VariableType(typeof (string), false, false)]
        [VariableOrValueNotEmptyRule]
        [Category("Input")]
        [PropertyIndex(1)]
        public VariableOrValueDataType Impact
        {
            get { return _impact; }
            set { _impact = value; }
        }

        /// <summary>
        /// Compared with Key2 in the same way that Impact is compared with Key1.
        /// </summary>
        [VariableType(typeof (string), false, false)]
        [PropertyIndex(2)]
        [VariableOrValueNotEmptyRule]
        [Category("Input")]
        public VariableOrValueDataType Urgency
        {
            get { return _urgency; }
            set { _urgency = value; }
        }

        /// <summary>
        /// The name of the variable who's value is set.
        /// </summary>
        [VariableType(typeof (string), false, true)]
        [Category("Output")]
        [StringNotEmptyRule]
        public String PriorityVariable
        {
            get { return _priorityVariable; }
            set { _priorityVariable = value; }
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The proxy is used for one call, which sends the session id from GetSessionID
            // together with the resolved mapping id.
            RulesDataService client = GetProxy<RulesDataService>(data);
            RuleActionMappingValues[] results =
                client.GetRuleActionMappingValues(
                    GetSessionID(data), MappingId.GetString(data));

            // Example: Impact " High", Urgency "low" and an entry with Key1 "high" and Key2 "LOW "
            // match. The first matching entry wins, so later duplicates in the array are ignored.
            // Impact and Urgency are resolved again for each entry tested.
            RuleActionMappingValues mappingValues = results.FirstOrDefault(
                v => Impact.GetString(data).Trim().Equals(v.Key1.Trim(), StringComparison.InvariantCultureIgnoreCase) &&
                     Urgency.GetString(data).Trim().Equals(v.Key2.Trim(), StringComparison.InvariantCultureIgnoreCase));

            // When nothing matches, null is written to the output variable, overwriting any
            // earlier value held under that name.
            if (mappingValues == null)
            {
                data[PriorityVariable] = null;
            }
            else
                data[PriorityVariable] = mappingValues.Value;
        }

        public override DataDefinition[] GetAddedData()
        {
            // Unlike the other incident lookups in this document, the list starts empty instead of
            // from base.GetAddedData(), so only the priority variable is declared here, typed as
            // string.
            return new List<DataDefinition>
            {
                new DataDefinition(PriorityVariable, typeof (String))
            }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            // These key names must match the ones in ReadFromStream, which reads them back in the
            // same order after the base state.
            info.AddValue("MappingId", MappingId);
            info.AddValue("Impact", Impact);
            info.AddValue("Urgency", Urgency);
            info.AddValue("PriorityVariable", PriorityVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            MappingId = info.GetValue<VariableOrValueDataType>("MappingId");
            Impact = info.GetValue<VariableOrValueDataType>("Impact");
            Urgency = info.GetValue<VariableOrValueDataType>("Urgency");
            PriorityVariable = info.GetString("PriorityVariable");
        }
    }
}

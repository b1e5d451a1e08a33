/*
 * Reads all incident groupings from the incident data service into a process variable as a string
 * array. The variable's name is configured as ResultObjectVariable. GetAddedData declares that
 * variable to the designer so later steps can use it. When the service returns no groupings, the
 * variable is set to null instead of an empty array.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.TypeEditors;
using LogicBase.Core.PropertySheets;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.Licensing.New;
using System.Linq;
using System.Text;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ServiceContext(ServiceContextType.ServiceDesk)]
    [PropertyPageJoin("Inputs", "Definition", "Message ID")]
    public class GetAllIncidentGroupings : IncidentProcessComponent
    {
        private string _resultObjectVariable;

        [System.ComponentModel.Editor(typeof(VariableTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Outputs")]
        [VariableType(typeof(string), true, true)]
        public string ResultObjectVariable
        {
            get { return _resultObjectVariable; }
            // Re-validates the component whenever the output variable name changes.
            set { _resultObjectVariable = value; IsValid(true); }
        }


        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            string[] results = imDataService.GetAllIncidentGroupings();

            // An empty result stores null rather than a zero-length array. For example, two
            // groupings store both names, while zero leaves the variable null.
            var groupCount = results.Count();

            if (groupCount > 0)
            {
                data[_resultObjectVariable] = results;
            }
            else
                data[_resultObjectVariable] = null;

        }

        #region ISinglePathActivity Members

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // The name is stored under the key "_resultObjectVariable". ReadFromStream must use
            // the same key and writes the field directly, bypassing the setter's validation.
            info.AddValue("_resultObjectVariable", _resultObjectVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            _resultObjectVariable = info.GetString("_resultObjectVariable");
        }


        #endregion


        /// <summary>
        /// Keeps the outputs declared by the base and adds the output as a string collection named
        /// by ResultObjectVariable.
        /// </summary>
        public override DataDefinition[] GetAddedData()
        {
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
            {
                new DataDefinition(ResultObjectVariable, typeof(string),true)
            }.ToArray();
        }
    }
}

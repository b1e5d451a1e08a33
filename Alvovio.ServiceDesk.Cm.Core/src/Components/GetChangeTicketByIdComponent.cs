/*
 * Looks up one change ticket by its id string through the ChangeManagementDataService and stores
 * the result in the process data under the name held in ChangeRequestVariable, which defaults to
 * "ChangeRequestObject". GetAddedData declares that same name with the ChangeTicket type.
 * WriteToStream and ReadFromStream persist the input and the output name under identical keys.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Get Change Ticket By ID")]
    public class GetChangeTicketByIdComponent : SimpleChangeProcessComponent, ISinglePathDataAdded
    {
        [Category("Input")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType ChangeRequestId
        {
            get { return _changeRequestId; }
            set { _changeRequestId = value; }
        }
        VariableOrValueDataType _changeRequestId = new VariableOrValueDataType(typeof(string));

        [Category("Output")]
        [VariableType(typeof(ChangeTicket), false, true)]
        public string ChangeRequestVariable
        {
            get { return _changeRequestVariable; }
            set { _changeRequestVariable = value; }
        }
        string _changeRequestVariable = "ChangeRequestObject";

        /// <summary>
        /// Executes the component
        /// </summary>
        /// <param name="cmDataService"></param>
        /// <param name="data"></param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // GetString resolves the input either as a literal or from a variable in the process
            // data, depending on how it was configured.
            string changeRequestId = ChangeRequestId.GetString(data);

            // The output name is read when the component runs, so renaming it changes where the
            // ticket is stored. GetAddedData reads the same property, so the declared name and the
            // written name stay the same.
            data[ChangeRequestVariable] = cmDataService.GetChangeRequestById(changeRequestId);
        }

        /// <summary>
        /// Like the sibling components, this keeps the base class's added data and appends the
        /// ticket variable.
        /// </summary>
        public override DataDefinition[] GetAddedData()
        {
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData()) { new DataDefinition(ChangeRequestVariable, typeof(ChangeTicket)) }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ChangeRequestId", ChangeRequestId);
            // The output name is a plain string, so ReadFromStream reads it back with GetString
            // rather than GetValue.
            info.AddValue("ChangeRequestVariable", ChangeRequestVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ChangeRequestId = info.GetValue<VariableOrValueDataType>("ChangeRequestId");
            ChangeRequestVariable = info.GetString("ChangeRequestVariable");
        }
    }
}

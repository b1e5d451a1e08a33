using System;
using System.ComponentModel;
using LogicBase.Core.Ensemble.UserMan;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Utilities;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    /// <summary>
    /// changeRequest Translate Server Time To User Time Component
    /// </summary>
    [ComponentName("Translate Server Time to User Time")]
    public class TranslateUserTimetoServerTimeComponent : SimpleChangeProcessComponent, ISinglePathDataAdded
    {
        #region Variables

        /// <summary>
        /// Workflow Tracking ID (Session ID)
        /// </summary>
        private VariableOrValueDataType _workflowTrackingId = new VariableOrValueDataType(typeof(string));

        /// <summary>
        /// User Id
        /// </summary>
        private VariableOrValueDataType _userId = new VariableOrValueDataType(typeof (string));

        /// <summary>
        /// Server Time
        /// </summary>
        private VariableOrValueDataType _serverTime = new VariableOrValueDataType(typeof(DateTime));

        /// <summary>
        /// Output variable name to store the translated user time
        /// </summary>
        private string _userTimeVariable = "UserTimeOutput";

        #endregion

        /// <summary>
        /// changeRequest Translate Server Time To User Time Component
        /// </summary>
        public TranslateUserTimetoServerTimeComponent()
        {
        }

        /// <summary>
        /// Workflow Tracking ID
        /// </summary>
        [Category("Input")]
        [LogicBase.Core.VariableType(typeof(string))]
        [DisplayName("Workflow Tracking Id (Session Id)")]
        public VariableOrValueDataType WorkflowTrackingId
        {
            get { return _workflowTrackingId; }
            set
            {
                _workflowTrackingId = value;
            }
        }

        /// <summary>
        /// User Id
        /// </summary>
        [Category("Input")]
        [DisplayName("User ID")]
        [LogicBase.Core.VariableType(typeof(string))]
        public VariableOrValueDataType UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
            }
        }

        /// <summary>
        /// Server Time Value
        /// </summary>
        [Category("Input")]
        [LogicBase.Core.VariableType(typeof(DateTime))]
        public VariableOrValueDataType ServerTime
        {
            get { return _serverTime; }
            set
            {
                _serverTime = value;
            }
        }

        /// <summary>
        /// Output variable name to store variable name for User Time
        /// </summary>
        [LogicBase.Core.VariableType(typeof(DateTime), false, true)]
        [Category("Output")]
        public string UserTimeVariable
        {
            get { return _userTimeVariable; }
            set
            {
                _userTimeVariable = value;
            }
        }

        /// <summary>
        /// Executes the component logic
        /// </summary>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // Userman does the conversion with the user's settings; this class adds no offset
            // arithmetic of its own.
            Userman userman = GetProxy<LogicBase.Core.Ensemble.UserMan.Userman>(data);
            // The session passed is from GetSessionID(data), not from the WorkflowTrackingId
            // property, which this method does not read.
            DateTime userTime = userman.GetUserDateTime(GetSessionID(data), UserId.GetString(data), ServerTime.GetValue<DateTime>(data));
            // The converted value goes under the configured output name, overwriting any existing
            // variable of that name.
            data[UserTimeVariable] = userTime;
        }

        #region ISinglePathAdds

        public override DataDefinition[] GetAddedData()
        {
            // The declared type must stay DateTime to match what DoRun stores, because later steps
            // bind to it.
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData()) { new DataDefinition(UserTimeVariable, typeof(DateTime)) }.ToArray();
        }

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Write to stream method
        /// </summary>
        /// <param name="info"></param>
        public override void WriteToStream(ObjectWriteStream info)
        {
            // Keys must match those read in ReadFromStream; the read order follows the write
            // order.
            base.WriteToStream(info);
            info.AddValue("WorkflowTrackingId", WorkflowTrackingId);
            info.AddValue("UserId", UserId);
            info.AddValue("ServerTime", ServerTime);
            info.AddValue("UserTimeVariable", UserTimeVariable);

        }

        /// <summary>
        /// Read from stream method, needs to be in the same order as write to stream.
        /// </summary>
        /// <param name="info"></param>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            // There are no ContainsValue checks, so a stream that lacks any of these keys cannot
            // be read back here.
            WorkflowTrackingId = info.GetValue<VariableOrValueDataType>("WorkflowTrackingId");
            UserId = info.GetValue<VariableOrValueDataType>("UserId");
            ServerTime = info.GetValue<VariableOrValueDataType>("ServerTime");

            // The output name is read with GetString because it is stored as a plain string, not a
            // variable-or-value holder.
            UserTimeVariable = info.GetString("UserTimeVariable");
        }

        #endregion

    }
}

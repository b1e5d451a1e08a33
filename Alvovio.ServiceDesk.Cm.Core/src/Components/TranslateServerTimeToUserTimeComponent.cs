using System;
using System.ComponentModel;
using LogicBase.Core.Ensemble.UserMan;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.Utilities;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    /// <summary>
    /// changeRequest Translate User Time To Server Time Component
    /// </summary>
    [ComponentName("Translate User Time To Server Time")]
    public class TranslateServerTimeToUserTimeComponent : SimpleChangeProcessComponent, ISinglePathDataAdded
    {
        #region Variables

        /// <summary>
        /// Workflow Tracking ID (Session ID)
        /// </summary>
        private VariableOrValueDataType _workflowTrackingId = new VariableOrValueDataType(typeof(string));

        /// <summary>
        /// User Id
        /// </summary>
        private VariableOrValueDataType _userId = new VariableOrValueDataType(typeof(string));

        /// <summary>
        /// User Time
        /// </summary>
        private VariableOrValueDataType _userTime = new VariableOrValueDataType(typeof(DateTime));

        /// <summary>
        /// Output to store ServerTime as variable name
        /// </summary>
        private string _serverTimeVariable = "ServerTimeOutput";
        

        #endregion

        #region Properties

        /// <summary>
        /// Workflow Tracking ID
        /// </summary>
        [Category("Input")]
        [DisplayName("Workflow Tracking Id (Session Id)")]
        [LogicBase.Core.VariableType(typeof(string))]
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
        [LogicBase.Core.VariableType(typeof(string))]
        [DisplayName("User ID")]
        [Category("Input")]
        public VariableOrValueDataType UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
            }
        }

        /// <summary>
        /// User Time Value
        /// </summary>
        [LogicBase.Core.VariableType(typeof(DateTime))]
        [Category("Input")]
        public VariableOrValueDataType UserTime
        {
            get { return _userTime; }
            set
            {
                _userTime = value;
            }
        }

        /// <summary>
        /// Output to store ServerTime as variable name
        /// </summary>
        [LogicBase.Core.VariableType(typeof(DateTime), false, true)]
        [Category("Output")]
        public string ServerTimeVariable
        {
            get { return _serverTimeVariable; }
            set
            {
                _serverTimeVariable = value;
            }
        }

        #endregion


        /// <summary>
        /// Executes the component logic
        /// </summary>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // Despite the class name, this calls GetServerDateTime and so turns a user-local time
            // into server time.
            Userman userman = GetProxy<LogicBase.Core.Ensemble.UserMan.Userman>(data);
            // The session comes from GetSessionID(data); the WorkflowTrackingId property is only
            // saved, not used here.
            DateTime serverTime = userman.GetServerDateTime(GetSessionID(data), UserId.GetString(data), UserTime.GetValue<DateTime>(data));
            // The result is stored under ServerTimeVariable, replacing any existing value of that
            // name.
            data[ServerTimeVariable] = serverTime;
        }

        #region ISinglePathAdds

        public override DataDefinition[] GetAddedData()
        {
            // This must declare the same name and type that DoRun writes.
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData()) { new DataDefinition(ServerTimeVariable, typeof(DateTime)) }.ToArray();
        }

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Write to stream method
        /// </summary>
        /// <param name="info"></param>
        public override void WriteToStream(ObjectWriteStream info)
        {
            // These key names are the saved format; renaming one stops older workflows from
            // loading it.
            base.WriteToStream(info);
            info.AddValue("WorkflowTrackingId", WorkflowTrackingId);
            info.AddValue("UserId", UserId);
            info.AddValue("UserTime", UserTime);
            info.AddValue("ServerTimeVariable", ServerTimeVariable);

        }

        /// <summary>
        /// Read from stream method, needs to be in the same order as write to stream.
        /// </summary>
        /// <param name="info"></param>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            // Every key is required; no presence checks are made for older streams.
            WorkflowTrackingId = info.GetValue<VariableOrValueDataType>("WorkflowTrackingId");
            UserId = info.GetValue<VariableOrValueDataType>("UserId");
            UserTime = info.GetValue<VariableOrValueDataType>("UserTime");

            ServerTimeVariable = info.GetString("ServerTimeVariable");
        }

        #endregion
    }
}

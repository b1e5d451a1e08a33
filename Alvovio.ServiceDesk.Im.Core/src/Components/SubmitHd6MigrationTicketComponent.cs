/*
 * Wraps one call to the HD6 migration web service's SubmitHd6MigrationTicket method as a workflow
 * component with a single exit path. Seven service inputs are configured at design time, along
 * with Url, Timeout and an optional security token. Each input is a VariableOrValueDataType paired
 * with its own WebParamUsageType switch. RunValidation checks them, and WriteToStream and
 * ReadFromStream persist them under matching key names. At run time Run resolves every input
 * against the data context, turns ignored reference-type inputs into null, builds a proxy through
 * ProxyFactory and stores the returned string under the variable named by Result, which
 * GetAddedData declares. Every property setter stores the new value first and then calls
 * IsValid(true).
 */
namespace Alvovio.ServiceDesk.Im.Core.Components
{
    using LogicBase.Core;
    using LogicBase.Core.Data;
    using LogicBase.Core.Data.DataTypes;
    using LogicBase.Core.Data.TypeEditors;
    using LogicBase.Core.Licensing.New.Attributes;
    using LogicBase.Core.PropertySheets;
    using LogicBase.Core.Security;
    using LogicBase.Core.Utilities;
    using LogicBase.Core.Utilities.PropertySheets;
    using LogicBase.Framework;
    using LogicBase.Components.Default.Security;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using Alvovio.ServiceDesk.Im.Core.Hd6MigrationMonitoringService;
    using Alvovio.ServiceDesk.Im.Core.DataTypes;

    [PropertyPageJoin("Configuration", "Connection", "Input", "Output")]
    [ServiceContext("ServiceDesk")]
    [ComponentCategory("Alvovio.ServiceDesk.HD6 Migration")]
    [ComponentName("Submit HD6 Migration Ticket")]
    public class SubmitHd6MigrationTicketComponent : AbstractSinglePathProcessComponent, ISinglePathDataAdded
    {
        /// <summary>
        /// Defaults to the literal int 10000. Run unboxes the resolved value with (int) and hands
        /// it unchanged to proxy.Timeout, so a variable bound here must hold an int.
        /// </summary>
        VariableOrValueDataType _Timeout = new VariableOrValueDataType(typeof (int), 10000);

        public SubmitHd6MigrationTicketComponent()
        {
            // The Url default is filled in only in design mode; at run time Url holds whatever was
            // configured or read back by ReadFromStream.
            if (DesignMode.IsInDesignMode)
            {
                Url.DefaultValue = "http://localhost/SD.MonitorMigratedIncidents/MyService.asmx";
            }
        }

        /// <summary>
        /// Timeout webservice method call.
        /// </summary>
        [Category("Others")]
        [VariableType(typeof(int), false, false)]
        [VariableOrValueNotEmptyRule]
        public VariableOrValueDataType Timeout
        {
            get { return _Timeout;}
            // As in every setter of this class, the field is assigned before IsValid(true) is
            // called, so whatever that call inspects already sees the new value.
            set { _Timeout = value; IsValid(true);}
        }

        /// <summary>
        /// Each input has a usage switch that starts at Variable. With Valued, an empty value is a
        /// validation error; with Variable it is a Low-level reason; with Ignore, RunValidation
        /// adds nothing and Run passes null instead of the resolved value.
        /// </summary>
        WebParamUsageType _usage_Input_MigratedTicket = WebParamUsageType.Variable;
        /// <summary>
        /// Typed as Hd6MigratedIncident. Run casts the resolved object to that class, so a bound
        /// value of any other type fails with an InvalidCastException, while null passes through
        /// the cast.
        /// </summary>
        VariableOrValueDataType _MigratedTicket = new VariableOrValueDataType(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident));
        
        #region MigratedTicket : webservice input : Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident
        
        [PropertyEditor(typeof(RadioButtonGroup))]
        [Category("input params")]
        [DisplayName("MigratedTicket")]
        public WebParamUsageType Usage_Input_MigratedTicket
        {
            get { return _usage_Input_MigratedTicket; }
            set 
            { 
                _usage_Input_MigratedTicket = value;
                IsValid(true);
            }
        }
        
        /// <summary>
        /// HideIfValueIs ties this property's visibility to Usage_Input_MigratedTicket. The field
        /// behind it is still written, read back and resolved in Run even when the switch is
        /// Ignore.
        /// </summary>
        [Category("inputs")]
        [VariableType(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident), false, false)]
        [HideIfValueIs("Usage_Input_MigratedTicket", WebParamUsageType.Ignore)]
        public VariableOrValueDataType MigratedTicket
        {
            get { return _MigratedTicket; }
            set
            {
                _MigratedTicket = value;
                IsValid(true);
            }
        }
        
        #endregion MigratedTicket : webservice input : Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident

        
        /// <summary>
        /// Same usage/value pair as MigratedTicket. The resolved string becomes the nSAddress
        /// argument, the second in the service call.
        /// </summary>
        WebParamUsageType _usage_Input_NSAddress = WebParamUsageType.Variable;
        VariableOrValueDataType _NSAddress = new VariableOrValueDataType(typeof(System.String));
        
        #region NSAddress : webservice input : System.String
        
        [PropertyEditor(typeof(RadioButtonGroup))]
        [Category("input params")]
        [DisplayName("NSAddress")]
        public WebParamUsageType Usage_Input_NSAddress
        {
            get { return _usage_Input_NSAddress; }
            set 
            { 
                _usage_Input_NSAddress = value;
                IsValid(true);
            }
        }
        
        [Category("inputs")]
        [VariableType(typeof(System.String), false, false)]
        [HideIfValueIs("Usage_Input_NSAddress", WebParamUsageType.Ignore)]
        public VariableOrValueDataType NSAddress
        {
            get { return _NSAddress; }
            set
            {
                _NSAddress = value;
                IsValid(true);
            }
        }
        
        #endregion NSAddress : webservice input : System.String

        
        /// <summary>
        /// NSUseHTTPS is the only Boolean input. Run unboxes its resolved value with
        /// (System.Boolean), and its Ignore branch throws because Boolean is a value type, so only
        /// Variable and Valued let the run reach the service call.
        /// </summary>
        WebParamUsageType _usage_Input_NSUseHTTPS = WebParamUsageType.Variable;
        VariableOrValueDataType _NSUseHTTPS = new VariableOrValueDataType(typeof(System.Boolean));
        
        #region NSUseHTTPS : webservice input : System.Boolean
        
        [PropertyEditor(typeof(RadioButtonGroup))]
        [Category("input params")]
        [DisplayName("NSUseHTTPS")]
        public WebParamUsageType Usage_Input_NSUseHTTPS
        {
            get { return _usage_Input_NSUseHTTPS; }
            set 
            { 
                _usage_Input_NSUseHTTPS = value;
                IsValid(true);
            }
        }
        
        [Category("inputs")]
        [VariableType(typeof(System.Boolean), false, false)]
        [HideIfValueIs("Usage_Input_NSUseHTTPS", WebParamUsageType.Ignore)]
        public VariableOrValueDataType NSUseHTTPS
        {
            get { return _NSUseHTTPS; }
            set
            {
                _NSUseHTTPS = value;
                IsValid(true);
            }
        }
        
        #endregion NSUseHTTPS : webservice input : System.Boolean

        
        /// <summary>
        /// Passed as nSUserName. When debug logging is on, its value is written to the log as it
        /// is, unlike NSPassword.
        /// </summary>
        WebParamUsageType _usage_Input_NSUserName = WebParamUsageType.Variable;
        VariableOrValueDataType _NSUserName = new VariableOrValueDataType(typeof(System.String));
        
        #region NSUserName : webservice input : System.String
        
        [PropertyEditor(typeof(RadioButtonGroup))]
        [Category("input params")]
        [DisplayName("NSUserName")]
        public WebParamUsageType Usage_Input_NSUserName
        {
            get { return _usage_Input_NSUserName; }
            set 
            { 
                _usage_Input_NSUserName = value;
                IsValid(true);
            }
        }
        
        [Category("inputs")]
        [VariableType(typeof(System.String), false, false)]
        [HideIfValueIs("Usage_Input_NSUserName", WebParamUsageType.Ignore)]
        public VariableOrValueDataType NSUserName
        {
            get { return _NSUserName; }
            set
            {
                _NSUserName = value;
                IsValid(true);
            }
        }
        
        #endregion NSUserName : webservice input : System.String

        
        /// <summary>
        /// NSPassword follows the same pattern, except that Run's debug output masks a non-null
        /// value. The value itself is still written to the component stream by WriteToStream like
        /// every other input.
        /// </summary>
        WebParamUsageType _usage_Input_NSPassword = WebParamUsageType.Variable;
        VariableOrValueDataType _NSPassword = new VariableOrValueDataType(typeof(System.String));
        
        #region NSPassword : webservice input : System.String
        
        [PropertyEditor(typeof(RadioButtonGroup))]
        [Category("input params")]
        [DisplayName("NSPassword")]
        public WebParamUsageType Usage_Input_NSPassword
        {
            get { return _usage_Input_NSPassword; }
            set 
            { 
                _usage_Input_NSPassword = value;
                IsValid(true);
            }
        }
        
        [Category("inputs")]
        [VariableType(typeof(System.String), false, false)]
        [HideIfValueIs("Usage_Input_NSPassword", WebParamUsageType.Ignore)]
        public VariableOrValueDataType NSPassword
        {
            get { return _NSPassword; }
            set
            {
                _NSPassword = value;
                IsValid(true);
            }
        }
        
        #endregion NSPassword : webservice input : System.String

        
        /// <summary>
        /// Resolved the same way and passed as nSDomain, directly after nSPassword in the service
        /// call's argument order.
        /// </summary>
        WebParamUsageType _usage_Input_NSDomain = WebParamUsageType.Variable;
        VariableOrValueDataType _NSDomain = new VariableOrValueDataType(typeof(System.String));
        
        #region NSDomain : webservice input : System.String
        
        [PropertyEditor(typeof(RadioButtonGroup))]
        [Category("input params")]
        [DisplayName("NSDomain")]
        public WebParamUsageType Usage_Input_NSDomain
        {
            get { return _usage_Input_NSDomain; }
            set 
            { 
                _usage_Input_NSDomain = value;
                IsValid(true);
            }
        }
        
        [Category("inputs")]
        [VariableType(typeof(System.String), false, false)]
        [HideIfValueIs("Usage_Input_NSDomain", WebParamUsageType.Ignore)]
        public VariableOrValueDataType NSDomain
        {
            get { return _NSDomain; }
            set
            {
                _NSDomain = value;
                IsValid(true);
            }
        }
        
        #endregion NSDomain : webservice input : System.String

        
        /// <summary>
        /// CloseCodes is one string, not a collection, and is the last argument of
        /// SubmitHd6MigrationTicket.
        /// </summary>
        WebParamUsageType _usage_Input_CloseCodes = WebParamUsageType.Variable;
        VariableOrValueDataType _CloseCodes = new VariableOrValueDataType(typeof(System.String));
        
        #region CloseCodes : webservice input : System.String
        
        [PropertyEditor(typeof(RadioButtonGroup))]
        [Category("input params")]
        [DisplayName("CloseCodes")]
        public WebParamUsageType Usage_Input_CloseCodes
        {
            get { return _usage_Input_CloseCodes; }
            set 
            { 
                _usage_Input_CloseCodes = value;
                IsValid(true);
            }
        }
        
        [Category("inputs")]
        [VariableType(typeof(System.String), false, false)]
        [HideIfValueIs("Usage_Input_CloseCodes", WebParamUsageType.Ignore)]
        public VariableOrValueDataType CloseCodes
        {
            get { return _CloseCodes; }
            set
            {
                _CloseCodes = value;
                IsValid(true);
            }
        }
        
        #endregion CloseCodes : webservice input : System.String

        
        /// <summary>
        /// Run assigns the resolved string to proxy.Url after the proxy is created, so this value
        /// decides where the request goes whatever address the proxy started with.
        /// </summary>
        VariableOrValueDataType _Url = new VariableOrValueDataType(typeof(string));
        /// <summary>
        /// Optional. Run resolves it only when IsFilledIn() is true; otherwise it passes null as
        /// the token to ProxyFactory.GetProxy.
        /// </summary>
        VariableOrValueDataType _securityToken = new VariableOrValueDataType(typeof(ProxySecurityToken));
        
        /// <summary>
        /// webservice URL
        /// </summary>
        [VariableType(typeof(string), false, false)]
        [Category("relative url")]
        [VariableOrValueNotEmptyRule]
        public VariableOrValueDataType Url
        {
            get { return _Url; }
            set
            {
                _Url = value;
                IsValid(true);
            }
        }
        
        /// <summary>
        /// Security Token
        /// </summary>
        [VariableType(typeof(ProxySecurityToken))]
        [Category("Security")]
        public VariableOrValueDataType SecurityToken
        {
            get { return _securityToken; }
            set
            {
                _securityToken = value;
                IsValid(true);
            }
        }
       
        /// <summary>
        /// False by default, which makes a null reply from the service an error in Run.
        /// GetAddedData also passes this flag into the DataDefinition it builds for Result.
        /// </summary>
        bool _canReturnNull = false;
        /// <summary>
        /// Indicates whether a null value should be considered a valid return value or not
        /// </summary>
        [Category("outputs")]
        [PropertyIndex(0)]
        public bool CanReturnNull
        {
            get { return _canReturnNull; }
            set 
            {
                _canReturnNull = value;
                IsValid(true);
            }
        }
              
        /// <summary>
        /// Holds the name of the data-context variable that receives the service reply, not the
        /// reply itself. GetAddedData declares a string variable under this name, and Run writes
        /// data[Result].
        /// </summary>
        string _Result = "ExecuteComponentResult";
        /// <summary>
        /// The results of the method call.
        /// </summary>
        [Category("outputs")]
        [VariableType(typeof(string), false, true)]
        [StringNotEmptyRule]
        [Editor(typeof(VariableTypeEditor), typeof(UITypeEditor))]
        public string Result
        {
            get { return _Result;}
            set { _Result = value; IsValid(true);}
        }
              
        /// <summary>
        /// Runs the validation rules agains this component
        /// </summary>
        /// <returns></returns>
        protected override InvalidReason[] RunValidation()
        {
            // Adds at most one reason per empty input, chosen by its usage switch. Example:
            // NSDomain empty with usage Valued adds "'NSDomain' must be filled in" with the
            // constructor's default break level. With Variable it adds the Low-level "'NSDomain'
            // is empty", and with Ignore it adds nothing. Url, Timeout and Result are not checked
            // in this method.
            InvalidReasonsList list = new InvalidReasonsList();
            #region input parameter validation
            // The IsFilledIn test comes first, so a filled-in value never produces a reason,
            // whatever its usage switch says.
            if (!_MigratedTicket.IsFilledIn())
            {
                if (_usage_Input_MigratedTicket == WebParamUsageType.Valued)
                {
                    list.Add(new InvalidReason(this, "'MigratedTicket' must be filled in", "MigratedTicket"));
                }
                else if (_usage_Input_MigratedTicket == WebParamUsageType.Variable)
                {
                    list.Add(new InvalidReason(this, "'MigratedTicket' is empty", BreakLevel.Low, "MigratedTicket"));
                }
            }
            if (!_NSAddress.IsFilledIn())
            {
                if (_usage_Input_NSAddress == WebParamUsageType.Valued)
                {
                    list.Add(new InvalidReason(this, "'NSAddress' must be filled in", "NSAddress"));
                }
                else if (_usage_Input_NSAddress == WebParamUsageType.Variable)
                {
                    list.Add(new InvalidReason(this, "'NSAddress' is empty", BreakLevel.Low, "NSAddress"));
                }
            }
            if (!_NSUseHTTPS.IsFilledIn())
            {
                if (_usage_Input_NSUseHTTPS == WebParamUsageType.Valued)
                {
                    list.Add(new InvalidReason(this, "'NSUseHTTPS' must be filled in", "NSUseHTTPS"));
                }
                else if (_usage_Input_NSUseHTTPS == WebParamUsageType.Variable)
                {
                    list.Add(new InvalidReason(this, "'NSUseHTTPS' is empty", BreakLevel.Low, "NSUseHTTPS"));
                }
            }
            if (!_NSUserName.IsFilledIn())
            {
                if (_usage_Input_NSUserName == WebParamUsageType.Valued)
                {
                    list.Add(new InvalidReason(this, "'NSUserName' must be filled in", "NSUserName"));
                }
                else if (_usage_Input_NSUserName == WebParamUsageType.Variable)
                {
                    list.Add(new InvalidReason(this, "'NSUserName' is empty", BreakLevel.Low, "NSUserName"));
                }
            }
            if (!_NSPassword.IsFilledIn())
            {
                if (_usage_Input_NSPassword == WebParamUsageType.Valued)
                {
                    list.Add(new InvalidReason(this, "'NSPassword' must be filled in", "NSPassword"));
                }
                else if (_usage_Input_NSPassword == WebParamUsageType.Variable)
                {
                    list.Add(new InvalidReason(this, "'NSPassword' is empty", BreakLevel.Low, "NSPassword"));
                }
            }
            if (!_NSDomain.IsFilledIn())
            {
                if (_usage_Input_NSDomain == WebParamUsageType.Valued)
                {
                    list.Add(new InvalidReason(this, "'NSDomain' must be filled in", "NSDomain"));
                }
                else if (_usage_Input_NSDomain == WebParamUsageType.Variable)
                {
                    list.Add(new InvalidReason(this, "'NSDomain' is empty", BreakLevel.Low, "NSDomain"));
                }
            }
            if (!_CloseCodes.IsFilledIn())
            {
                if (_usage_Input_CloseCodes == WebParamUsageType.Valued)
                {
                    list.Add(new InvalidReason(this, "'CloseCodes' must be filled in", "CloseCodes"));
                }
                else if (_usage_Input_CloseCodes == WebParamUsageType.Variable)
                {
                    list.Add(new InvalidReason(this, "'CloseCodes' is empty", BreakLevel.Low, "CloseCodes"));
                }
            }
            #endregion input parameter validation
            return list.GetInvalidReasons();
        }

        /// <summary>
        /// Writes this instance to an <see cref="ObjectWriteStream"/>.
        /// </summary>
        /// <param name="stream">The destination stream.</param>
        public override void WriteToStream(ObjectWriteStream stream)
        {
            // Base state is written before this class's fields. Each key string here must match
            // the one ReadFromStream asks for, because values are looked up by name.
            base.WriteToStream(stream);
            stream.AddValue("_Url", _Url);
            stream.AddValue("_Timeout", _Timeout);
            stream.AddValue("_canReturnNull", _canReturnNull);
            stream.AddValue("_Result", _Result);
            stream.AddValue("_usage_Input_MigratedTicket", _usage_Input_MigratedTicket);
            stream.AddValue("_MigratedTicket", _MigratedTicket);
            stream.AddValue("_usage_Input_NSAddress", _usage_Input_NSAddress);
            stream.AddValue("_NSAddress", _NSAddress);
            stream.AddValue("_usage_Input_NSUseHTTPS", _usage_Input_NSUseHTTPS);
            stream.AddValue("_NSUseHTTPS", _NSUseHTTPS);
            stream.AddValue("_usage_Input_NSUserName", _usage_Input_NSUserName);
            stream.AddValue("_NSUserName", _NSUserName);
            stream.AddValue("_usage_Input_NSPassword", _usage_Input_NSPassword);
            stream.AddValue("_NSPassword", _NSPassword);
            stream.AddValue("_usage_Input_NSDomain", _usage_Input_NSDomain);
            stream.AddValue("_NSDomain", _NSDomain);
            stream.AddValue("_usage_Input_CloseCodes", _usage_Input_CloseCodes);
            stream.AddValue("_CloseCodes", _CloseCodes);
            // The security token is saved like the inputs, so a literal token or a variable
            // binding is kept with the component.
            stream.AddValue("_securityToken", _securityToken);
        }

        /// <summary>
        /// Creates the component from an <see cref="ObjectReadStream"/>.
        /// </summary>
        /// <param name="stream">The source stream.</param>
        public override void ReadFromStream(ObjectReadStream stream)
        {
            // Values are fetched by key name, so the reading order does not have to mirror the
            // writing order in WriteToStream.
            base.ReadFromStream(stream);            
            // _Url, _Timeout and _Result are read without a ContainsValue check. Every later key
            // is guarded, so a stream without that key leaves the field at its initializer value,
            // for example Variable for a usage switch and false for _canReturnNull.
            _Url = (VariableOrValueDataType)stream.GetValue("_Url", typeof(VariableOrValueDataType));
            _Timeout = (VariableOrValueDataType)stream.GetValue("_Timeout", typeof(VariableOrValueDataType));
            // _canReturnNull is the only field read with GetBoolean rather than GetValue plus a
            // cast.
            if (stream.ContainsValue("_canReturnNull")) _canReturnNull = stream.GetBoolean("_canReturnNull");            
            _Result = (string)stream.GetValue("_Result", typeof(string));
            // Each usage switch is restored before its value field. Both are independent keys, so
            // either can be present without the other.
            if (stream.ContainsValue("_usage_Input_MigratedTicket")) _usage_Input_MigratedTicket = (WebParamUsageType)stream.GetValue("_usage_Input_MigratedTicket", typeof(WebParamUsageType));
            if (stream.ContainsValue("_MigratedTicket")) _MigratedTicket = (VariableOrValueDataType)stream.GetValue("_MigratedTicket", typeof(VariableOrValueDataType));
            
            if (stream.ContainsValue("_usage_Input_NSAddress")) _usage_Input_NSAddress = (WebParamUsageType)stream.GetValue("_usage_Input_NSAddress", typeof(WebParamUsageType));
            if (stream.ContainsValue("_NSAddress")) _NSAddress = (VariableOrValueDataType)stream.GetValue("_NSAddress", typeof(VariableOrValueDataType));
            
            if (stream.ContainsValue("_usage_Input_NSUseHTTPS")) _usage_Input_NSUseHTTPS = (WebParamUsageType)stream.GetValue("_usage_Input_NSUseHTTPS", typeof(WebParamUsageType));
            if (stream.ContainsValue("_NSUseHTTPS")) _NSUseHTTPS = (VariableOrValueDataType)stream.GetValue("_NSUseHTTPS", typeof(VariableOrValueDataType));
            
            if (stream.ContainsValue("_usage_Input_NSUserName")) _usage_Input_NSUserName = (WebParamUsageType)stream.GetValue("_usage_Input_NSUserName", typeof(WebParamUsageType));
            if (stream.ContainsValue("_NSUserName")) _NSUserName = (VariableOrValueDataType)stream.GetValue("_NSUserName", typeof(VariableOrValueDataType));
            
            if (stream.ContainsValue("_usage_Input_NSPassword")) _usage_Input_NSPassword = (WebParamUsageType)stream.GetValue("_usage_Input_NSPassword", typeof(WebParamUsageType));
            if (stream.ContainsValue("_NSPassword")) _NSPassword = (VariableOrValueDataType)stream.GetValue("_NSPassword", typeof(VariableOrValueDataType));
            
            if (stream.ContainsValue("_usage_Input_NSDomain")) _usage_Input_NSDomain = (WebParamUsageType)stream.GetValue("_usage_Input_NSDomain", typeof(WebParamUsageType));
            if (stream.ContainsValue("_NSDomain")) _NSDomain = (VariableOrValueDataType)stream.GetValue("_NSDomain", typeof(VariableOrValueDataType));
            
            if (stream.ContainsValue("_usage_Input_CloseCodes")) _usage_Input_CloseCodes = (WebParamUsageType)stream.GetValue("_usage_Input_CloseCodes", typeof(WebParamUsageType));
            if (stream.ContainsValue("_CloseCodes")) _CloseCodes = (VariableOrValueDataType)stream.GetValue("_CloseCodes", typeof(VariableOrValueDataType));
            
            // Without this key the token stays the instance created by the field initializer, and
            // Run resolves a token only if that instance reports IsFilledIn().
            if (stream.ContainsValue("_securityToken")) _securityToken = (VariableOrValueDataType)stream.GetValue("_securityToken", typeof(VariableOrValueDataType));
        }

    #region ISinglePathDataAdded Members

        /// <summary>
        /// Implementation of ISinglePathDataAdded.GetAddedData
        /// </summary>
        /// <returns>The <see cref="DataDefinition"/> which this component adds to the data context.</returns>
        public DataDefinition[] GetAddedData()
        {
            // Returns either an empty array or exactly one definition: a string variable named by
            // Result whose null flag follows CanReturnNull.
            List<DataDefinition> list = new List<DataDefinition>();
            // A null or empty Result name yields an empty array, so the component then declares no
            // output variable.
            if (Result != null && Result != string.Empty)
            {
                list.Add(new DataDefinition(Result, typeof(string), false, CanReturnNull));
            }
            return list.ToArray();
        }

    #endregion ISinglePathDataAdded Members

        /// <summary>
        /// Executes the procedure.
        /// </summary>
        /// <param name="data">The data context.</param>
        public override void Run(LogicBase.Core.Data.IData data)
        {
            // The whole run sits in one try block, so any failure logs its message in the catch
            // below and is then rethrown. This covers input casts, the Ignore guards, the proxy
            // call and the null-reply check.
            try
            {
	            // An untyped null that each Ignore branch casts to its input's type; for reference
	            // types the cast simply yields null.
	            object NullValue = null;
	            Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident migratedIncident;
	            string nSAddress;
	            bool nSUseHTTPS;
	            string nSUserName;
	            string nSPassword;
	            string nSDomain;
	            string closeCodes;

                #region input parameter reading
	            // GetValue runs before the usage switch is consulted, so even an ignored input is
	            // resolved from the data context and its value then discarded.
	            migratedIncident = (Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident)MigratedTicket.GetValue(data);
	            if (_usage_Input_MigratedTicket != WebParamUsageType.Ignore)
	            {
	                if (base.IsDebugEnabled)
	                {
	                    if (migratedIncident != null)
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value = {2}", "MigratedTicket", typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident), migratedIncident));
	                    }
	                    else
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value is NULL", "MigratedTicket", typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident)));
	                    }
	                }
	            }
	            else
	            {
                    // The guard is decided by the parameter's type. For reference types such as
                    // this class or String, IsValueType is false and the input falls through to
                    // null. For a value type, an Ignore setting stops the run here.
                    if (typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident).IsValueType) throw new Exception("ValueType webparam cannot be ignored");
	                migratedIncident = (Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident)NullValue;
	            }
	            
	            nSAddress = (System.String)NSAddress.GetValue(data);
	            if (_usage_Input_NSAddress != WebParamUsageType.Ignore)
	            {
	                if (base.IsDebugEnabled)
	                {
	                    if (nSAddress != null)
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value = {2}", "NSAddress", typeof(System.String), nSAddress));
	                    }
	                    else
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value is NULL", "NSAddress", typeof(System.String)));
	                    }
	                }
	            }
	            else
	            {
                    if (typeof(System.String).IsValueType) throw new Exception("ValueType webparam cannot be ignored");
	                nSAddress = (System.String)NullValue;
	            }
	            
	            // The unboxing cast needs the resolved value to be a boxed bool; any other type,
	            // null included, throws before the usage switch is even checked.
	            nSUseHTTPS = (System.Boolean)NSUseHTTPS.GetValue(data);
	            if (_usage_Input_NSUseHTTPS != WebParamUsageType.Ignore)
	            {
	                if (base.IsDebugEnabled)
	                {
	                    // No null branch is needed here, since a bool value cannot be null.
	                    base.LogDebug(data, string.Format("Param {0} of type = {1} and value = {2}", "NSUseHTTPS", typeof(System.Boolean), nSUseHTTPS));
	                }
	            }
	            else
	            {
                    // typeof(System.Boolean).IsValueType is always true, so setting
                    // Usage_Input_NSUseHTTPS to Ignore always ends the run with this exception.
                    if (typeof(System.Boolean).IsValueType) throw new Exception("ValueType webparam cannot be ignored");
	                nSUseHTTPS = (System.Boolean)NullValue;
	            }
	            
	            nSUserName = (System.String)NSUserName.GetValue(data);
	            if (_usage_Input_NSUserName != WebParamUsageType.Ignore)
	            {
	                if (base.IsDebugEnabled)
	                {
	                    if (nSUserName != null)
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value = {2}", "NSUserName", typeof(System.String), nSUserName));
	                    }
	                    else
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value is NULL", "NSUserName", typeof(System.String)));
	                    }
	                }
	            }
	            else
	            {
                    if (typeof(System.String).IsValueType) throw new Exception("ValueType webparam cannot be ignored");
	                nSUserName = (System.String)NullValue;
	            }
	            
	            nSPassword = (System.String)NSPassword.GetValue(data);
	            if (_usage_Input_NSPassword != WebParamUsageType.Ignore)
	            {
	                if (base.IsDebugEnabled)
	                {
	                    if (nSPassword != null)
	                    {
	                        // The log reveals only whether the password is null; a non-null value
	                        // always appears as eight asterisks.
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value = {2}", "NSPassword", typeof(System.String), "********"));
	                    }
	                    else
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value is NULL", "NSPassword", typeof(System.String)));
	                    }
	                }
	            }
	            else
	            {
                    if (typeof(System.String).IsValueType) throw new Exception("ValueType webparam cannot be ignored");
	                nSPassword = (System.String)NullValue;
	            }
	            
	            nSDomain = (System.String)NSDomain.GetValue(data);
	            if (_usage_Input_NSDomain != WebParamUsageType.Ignore)
	            {
	                if (base.IsDebugEnabled)
	                {
	                    if (nSDomain != null)
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value = {2}", "NSDomain", typeof(System.String), nSDomain));
	                    }
	                    else
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value is NULL", "NSDomain", typeof(System.String)));
	                    }
	                }
	            }
	            else
	            {
                    if (typeof(System.String).IsValueType) throw new Exception("ValueType webparam cannot be ignored");
	                nSDomain = (System.String)NullValue;
	            }
	            
	            closeCodes = (System.String)CloseCodes.GetValue(data);
	            if (_usage_Input_CloseCodes != WebParamUsageType.Ignore)
	            {
	                if (base.IsDebugEnabled)
	                {
	                    if (closeCodes != null)
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value = {2}", "CloseCodes", typeof(System.String), closeCodes));
	                    }
	                    else
	                    {
	                        base.LogDebug(data, string.Format("Param {0} of type = {1} and value is NULL", "CloseCodes", typeof(System.String)));
	                    }
	                }
	            }
	            else
	            {
                    if (typeof(System.String).IsValueType) throw new Exception("ValueType webparam cannot be ignored");
	                closeCodes = (System.String)NullValue;
	            }
	            #endregion input parameter reading
                
                // Url and Timeout are resolved only after all seven inputs, so a failing input
                // ends the run before these are read.
                string url = (string)Url.GetValue(data);
                if (base.IsDebugEnabled)
                {
                    base.LogDebug(data, "Url = " + url);
                }
                
                // The (int) unbox requires Timeout to resolve to a boxed int. The default literal
                // 10000 meets this; a string such as "10000" would throw an InvalidCastException.
                int timeout = (int)Timeout.GetValue(data);
                if (base.IsDebugEnabled)
                {
                    base.LogDebug(data, "Timeout = " + timeout.ToString());
                }

                ProxySecurityToken securityToken = null;
                // Skipping GetValue for an unfilled token means no empty value is ever cast to
                // ProxySecurityToken; securityToken simply stays null.
                if (_securityToken.IsFilledIn())
                {
                    securityToken = (ProxySecurityToken)_securityToken.GetValue(data);
                }

                // ProxyFactory.GetProxy receives the token, possibly null, and its result is cast
                // to Hd6MigrationService. Url and Timeout are then set on that instance, so they
                // must be set before the call on the next lines.
                Hd6MigrationService proxy = (Hd6MigrationService)ProxyFactory.GetProxy(typeof(Hd6MigrationService), securityToken);
                proxy.Url = url;
                proxy.Timeout = timeout;
                // Arguments follow the service method's fixed order: incident, address, HTTPS
                // flag, user name, password, domain, close codes. Ignored string inputs and an
                // ignored incident arrive as null.
                string result = proxy.SubmitHd6MigrationTicket(migratedIncident, nSAddress, nSUseHTTPS, nSUserName, nSPassword, nSDomain, closeCodes);

                // Three outcomes. A non-null reply is written to the variable named by Result. A
                // null reply with CanReturnNull true leaves the data context untouched. A null
                // reply with CanReturnNull false raises "Null return is not allowed".
                if (result != null)
                {
                    data[Result] = result;
                }
                else if (!CanReturnNull)
                {
                    Exception exp = new Exception("Null return is not allowed");
                    // This exception is logged here and logged again by the catch block after it
                    // is rethrown, so with error logging on it appears twice.
                    if (base.IsErrorEnabled) base.LogError(data, exp);
                    throw exp;
                }

                if (base.IsDebugEnabled)
                {
                    // Reached only when the call and the reply check both succeed.
                    base.LogDebug(data, "done!");
                }
            }
	        catch (Exception exception)
	        {
                if (base.IsErrorEnabled)
                {
                    // Only the exception message is logged here, without type or stack trace.
                    base.LogError(data, "Exception at Run method with message :" + exception.Message);
                }
                // A bare throw rethrows the same exception object with its original stack trace,
                // so the caller sees the original failure rather than a wrapper.
                throw;
	        }
        }
    }
}

/*
 * A workflow component that, when run, calls a web service method chosen at run time and passes it
 * three named string arguments. DoRun resolves the URL, the method name and the three name-value
 * pairs from the run's data, then hands them to ExecuteWebMethod, which declares the method on a
 * dynamic proxy and invokes it. The two override flags decide whether the method name and the
 * parameter names come from fixed strings or from the configured properties. The parameter values
 * always come from the configured properties. WriteToStream and ReadFromStream persist every
 * setting under matching keys, each after its base class.
 */
using System;
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Components.Specialized;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Core.Utilities.PropertySheets;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    /// <summary>
    ///     Remediation Completed Call Back Component
    /// </summary>
    [PropertyPageOrder("SErvice Definition", "Parameter Names", "Parameter Values", "Error Handling")]
    [ComponentName("Remediation Completed Callback")]
    [LogicBase.Core.Licensing.New.Attributes.ServiceContext("ServiceDesk")]
    public class RemediationCompletedCallbackComponent : RemediationProcessComponent
    {
        /// <summary>
        /// Resolved from the run's data each time DoRun executes, so a workflow variable here can
        /// send different runs to different endpoints.
        /// </summary>
        [Category("Service Definition")]
        [VariableType(typeof (string))]
        public VariableOrValueDataType UrlOfCallbackService
        {
            get { return urlOfCallbackService; }
            set { urlOfCallbackService = value; }
        }

        /// <summary>
        /// When false, the method name "IncidentClosed" is used and MethodNameToCallback is
        /// ignored.
        /// </summary>
        [Category("Service Definition")]
        public bool OverrideMethodName
        {
            get { return overrideMethodName; }
            set { overrideMethodName = value; }
        }

        /// <summary>
        /// Its visibility in the property sheet is tied to OverrideMethodName through
        /// BoolConditionalHide, and DoRun reads it only when that flag is true.
        /// </summary>
        [Category("Service Definition")]
        [BoolConditionalHide("OverrideMethodName", BoolConditionalHideType.Inverted)]
        [VariableType(typeof(string))]
        public VariableOrValueDataType MethodNameToCallback
        {
            get { return methodNameToCallback; }
            set { methodNameToCallback = value; }
        }

        /// <summary>
        /// When false, the names "incid", "close" and "refid" are used and the three name
        /// properties are ignored.
        /// </summary>
        [Category("Parameter Names")]
        public bool OverrideParameterNames
        {
            get { return overrideParameterNames; }
            set { overrideParameterNames = value; }
        }

        /// <summary>
        /// All three name properties share the same flag, so they are shown, hidden and applied
        /// together, never one at a time.
        /// </summary>
        [Category("Parameter Names")]
        [BoolConditionalHide("OverrideParameterNames", BoolConditionalHideType.Inverted)]
        [VariableType(typeof(string))]
        public VariableOrValueDataType IncidentIDParameterName
        {
            get { return incidentIDParameterName; }
            set { incidentIDParameterName = value; }
        }

        [Category("Parameter Names")]
        [BoolConditionalHide("OverrideParameterNames", BoolConditionalHideType.Inverted)]
        [VariableType(typeof(string))]
        public VariableOrValueDataType CloseCodeParameterName
        {
            get { return closeCodeParameterName; }
            set { closeCodeParameterName = value; }
        }

        [Category("Parameter Names")]
        [BoolConditionalHide("OverrideParameterNames", BoolConditionalHideType.Inverted)]
        [VariableType(typeof(string))]
        public VariableOrValueDataType ExternalRefIdParameterName
        {
            get { return externalRefIDParameterName; }
            set { externalRefIDParameterName = value; }
        }

        /// <summary>
        /// Read on every run whatever the override flags say; its resolved string becomes the first
        /// argument of the invoked method.
        /// </summary>
        [Category("Parameter Values")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType IncidentIDParameterValue
        {
            get { return incidentIDParameterValue; }
            set { incidentIDParameterValue = value; }
        }

        [Category("Parameter Values")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType CloseCodeParameterValue
        {
            get { return closeCodeParameterValue; }
            set { closeCodeParameterValue = value; }
        }

        [Category("Parameter Values")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType ExternalRefIdParameterValue
        {
            get { return externalRefIDParameterValue; }
            set { externalRefIDParameterValue = value; }
        }

        /// <summary>
        /// Holds the name of a variable rather than message text, defaults to CallbackErrorMessage,
        /// and is persisted under the key _errorMessage.
        /// </summary>
        [Category("Error Handling")]
        [VariableType(typeof(string), false, true)]
        public string ErrorMessage { 
            get { return errorMessage; } 
            set { errorMessage = value; }
        }

        #region Member Variables

        /// <summary>
        /// These defaults equal the fixed names used in DoRun, so switching the override on without
        /// edits changes nothing.
        /// </summary>
        private VariableOrValueDataType closeCodeParameterName =
            new VariableOrValueDataType(typeof(string), "close");

        /// <summary>
        /// Value fields carry only their type and no default, unlike the name fields above them.
        /// </summary>
        private VariableOrValueDataType closeCodeParameterValue = new VariableOrValueDataType(typeof(string));

        private string errorMessage = "CallbackErrorMessage";

        private VariableOrValueDataType externalRefIDParameterName =
            new VariableOrValueDataType(typeof(string), "refid");

        private VariableOrValueDataType externalRefIDParameterValue = new VariableOrValueDataType(typeof(string));

        private VariableOrValueDataType incidentIDParameterName =
            new VariableOrValueDataType(typeof(string), "incid");

        private VariableOrValueDataType incidentIDParameterValue = new VariableOrValueDataType(typeof(string));

        private VariableOrValueDataType methodNameToCallback =
            new VariableOrValueDataType(typeof(string), "IncidentClosed");

        /// <summary>
        /// Both flags start false, so a new component uses the fixed method and parameter names
        /// until a flag is switched on.
        /// </summary>
        private bool overrideMethodName;

        private bool overrideParameterNames;

        private VariableOrValueDataType urlOfCallbackService = new VariableOrValueDataType(typeof(string));

        #endregion

        #region Process component methods

        /// <summary>
        /// The URL and the three parameter values are resolved on every run; only names and method
        /// follow the override flags.
        /// </summary>
        public override void DoRun(RemediationDataService rDataService, IData data)
        {
            // Cast to string directly, so the configured value must resolve to a string or null.
            var urlOfService = (string) urlOfCallbackService.GetValue(data);
            // Must stay in step with the default of methodNameToCallback.
            string methodName = "IncidentClosed";
            // With the flag off, a MethodNameToCallback of "Foo" is ignored and "IncidentClosed"
            // is still invoked; with it on, "Foo" is invoked.
            if (overrideMethodName)
            {
                methodName = (string) methodNameToCallback.GetValue(data);
            }
            // Must stay in step with the defaults of the three parameter name fields.
            string incidentIDPName = "incid";
            string closeCodePName = "close";
            string referenceIDPName = "refid";
            // One flag replaces all three names at once, so fixed and custom names are never mixed
            // in one call.
            if (overrideParameterNames)
            {
                incidentIDPName = (string) incidentIDParameterName.GetValue(data);
                closeCodePName = (string) closeCodeParameterName.GetValue(data);
                referenceIDPName = (string) externalRefIDParameterName.GetValue(data);
            }
            // Resolved after the names and without any check, so empty or null values are passed
            // on to the web method unchanged.
            var incidentIDPValue = (string) incidentIDParameterValue.GetValue(data);
            var closeCodePValue = (string) closeCodeParameterValue.GetValue(data);
            var referenceIDPValue = (string) externalRefIDParameterValue.GetValue(data);

            // Argument order must match ExecuteWebMethod: each name is followed by its value.
            ExecuteWebMethod(urlOfService,
                methodName,
                incidentIDPName,
                incidentIDPValue,
                closeCodePName,
                closeCodePValue,
                referenceIDPName,
                referenceIDPValue);
        }

        /// <summary>
        /// Builds a proxy for the URL at call time and declares a method with three string
        /// parameters in this order; the values are passed positionally in that same order.
        /// </summary>
        private static void ExecuteWebMethod(String url, String methodName, String incidentIDPName,
            String incidentIDPValue, String closeCodePName, String closeCodePValue,
            String referenceIDPName, String referenceIDPValue)
        {
            // A new proxy is built on every call, so a changed URL takes effect on the next run
            // with nothing cached between runs.
            DynamicProxy proxy = new DynamicProxy(url);
            DynamicWebMethod webMethod = new DynamicWebMethod(methodName);
            webMethod.AddParameter(incidentIDPName, typeof (string));
            webMethod.AddParameter(closeCodePName, typeof (string));
            webMethod.AddParameter(referenceIDPName, typeof (string));

            // The method must be registered before InvokeMethod, which finds it by the same
            // methodName string used to create it.
            proxy.AddMethod(webMethod);
            // Values are passed in the order the parameters were added, so reordering the
            // AddParameter calls changes which value each name receives.
            proxy.InvokeMethod(methodName, incidentIDPValue, closeCodePValue, referenceIDPValue);
        }

        #endregion

        #region Serialized Property Methods and Others

        /// <summary>
        /// Keys here must match ReadFromStream exactly; all are read back unconditionally.
        /// </summary>
        public override void WriteToStream(ObjectWriteStream info)
        {
            // Base state goes first, which matches ReadFromStream calling its base before reading
            // its own keys.
            base.WriteToStream(info);
            info.AddValue("_urlOfCallbackService", urlOfCallbackService);
            info.AddValue("_overrideMethodName", overrideMethodName);
            info.AddValue("_methodNameToCallback", methodNameToCallback);
            info.AddValue("_overrideParameterNames", overrideParameterNames);
            info.AddValue("_incidentIDParameterName", incidentIDParameterName);
            info.AddValue("_closeCodeParameterName", closeCodeParameterName);
            info.AddValue("_externalRefIDParameterName", externalRefIDParameterName);
            info.AddValue("_incidentIDParameterValue", incidentIDParameterValue);
            info.AddValue("_closeCodeParameterValue", closeCodeParameterValue);
            info.AddValue("_externalRefIDParameterValue", externalRefIDParameterValue);
            info.AddValue("_errorMessage", errorMessage);
        }

        /// <summary>
        /// Every key is read without a presence check, so each must exist in the stream being
        /// loaded.
        /// </summary>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            urlOfCallbackService =
                info.GetValue<VariableOrValueDataType>("_urlOfCallbackService");
            // The flags are written with AddValue as bools and read back with GetBoolean, so the
            // key type must remain a bool on both sides.
            overrideMethodName = info.GetBoolean("_overrideMethodName");
            methodNameToCallback =
                info.GetValue<VariableOrValueDataType>("_methodNameToCallback");
            overrideParameterNames = info.GetBoolean("_overrideParameterNames");
            incidentIDParameterName =
                info.GetValue<VariableOrValueDataType>("_incidentIDParameterName");
            closeCodeParameterName =
                info.GetValue<VariableOrValueDataType>("_closeCodeParameterName");
            externalRefIDParameterName =
                info.GetValue<VariableOrValueDataType>("_externalRefIDParameterName");
            incidentIDParameterValue = info.GetValue<VariableOrValueDataType>("_incidentIDParameterValue");
            closeCodeParameterValue = info.GetValue<VariableOrValueDataType>("_closeCodeParameterValue");
            externalRefIDParameterValue =
                info.GetValue<VariableOrValueDataType>("_externalRefIDParameterValue");
            // Read with GetString, which pairs with the plain string written under _errorMessage
            // in WriteToStream.
            errorMessage = info.GetString("_errorMessage");
        }

        #endregion
    }
}

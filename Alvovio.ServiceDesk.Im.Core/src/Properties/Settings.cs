/*
 * Supplies two read-only, application-scoped web service addresses through one shared Default
 * instance, reading each from the application configuration and falling back to its
 * DefaultSettingValue when the configuration has none.
 */
namespace Alvovio.ServiceDesk.Im.Core.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so access from several threads is locked; Default
        /// returns this same object every time.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/SD.IncidentManagementSimple/IncidentManagement.asmx")]
        public string Alvovio_ServiceDesk_Im_Core_IncidentManagementService_IncidentManagement
        {
            get
            {
                // The indexer key must equal the property name exactly, or
                // SettingsPropertyNotFoundException is thrown; the stored object is cast back to
                // string.
                return ((string)(this["Alvovio_ServiceDesk_Im_Core_IncidentManagementService_IncidentManagement"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/SD.MonitorMigratedIncidents/Hd6MigrationService.asmx")]
        public string Alvovio_ServiceDesk_Im_Core_Hd6MigrationMonitoringService_Hd6MigrationService
        {
            get
            {
                // Same lookup as above, keyed by this property's own name; with no setter, callers
                // cannot change it through this class.
                return ((string)(this["Alvovio_ServiceDesk_Im_Core_Hd6MigrationMonitoringService_Hd6MigrationService"]));
            }
        }
    }
}

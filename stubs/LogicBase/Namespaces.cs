// Stand-in for the LogicBase workflow platform: namespaces the project's files import but take
// no type from (those the library declares anyway, around another namespace or with a type, need
// no marker here).
namespace LogicBase.Framework.PropertyEditing { internal static class NamespaceMarker { } }
namespace LogicBase.Framework.Expressions { internal static class NamespaceMarker { } }
namespace LogicBase.Framework.DataChanges { internal static class NamespaceMarker { } }
namespace LogicBase.Framework.Versioning { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Data.EditableException { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Data.Routing.XPath { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Data.TypeConverters { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Diagnostics { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Ensemble.Context { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Ensemble.ProcessTracking { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Ensemble.WorkflowInformationGateway { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Exceptions { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Generators.ProcessArtifacts { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Generators.Resources { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Generators.SQL { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Generators.Utilities { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Configuration { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Logging { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Properties { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Resources.Implementations { internal static class NamespaceMarker { } }
namespace LogicBase.Core.SpecializedWebServices.WebServiceProxies.MessageIDMappingService { internal static class NamespaceMarker { } }
namespace LogicBase.Core.StateMachines.Implementations { internal static class NamespaceMarker { } }
namespace LogicBase.Core.SystemEvents { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Unions.Interface { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Utilities.DynamicType { internal static class NamespaceMarker { } }
namespace LogicBase.Core.Validation { internal static class NamespaceMarker { } }
namespace LogicBase.Ensemble.Core { internal static class NamespaceMarker { } }
namespace Alvovio.SymQ.CustomerSurveyService { internal static class NamespaceMarker { } }

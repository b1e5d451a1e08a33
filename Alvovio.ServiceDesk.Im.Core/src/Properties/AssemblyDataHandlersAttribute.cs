/*
 * Attaches itself to the assembly and exposes through DataHandlers one handler for each of
 * eighteen data types in Alvovio.ServiceDesk.Im.Core.DataTypes. The static constructor builds the
 * handler array once per application domain, before any instance is created, and every instance
 * then returns that same shared array. Fifteen types get a MultipleValueDataHandler and three get
 * an EnumValueDataHandler, each built from the type passed to its constructor. A handler variable
 * that is created but left out of the array is not reported by this attribute.
 */
using LogicBase.Core.Data;

[assembly: Alvovio.ServiceDesk.Im.Core.Properties.AssemblyDataHandlersAttribute]

namespace Alvovio.ServiceDesk.Im.Core.Properties
{
    /// <summary>
    /// Type that is attached to the assembly to ensure correct datahandling
    /// </summary>
    internal sealed class AssemblyDataHandlersAttribute : LogicBase.Core.Data.DataHandlersAttribute
    {
        /// <summary>
        /// Returns the data handlers
        /// </summary>
        private static readonly LogicBase.Core.Data.IDataHandler[] dataHandlers;

        /// <summary>
        /// Wrapper for accessing the data handlers
        /// </summary>
        public override LogicBase.Core.Data.IDataHandler[] DataHandlers
        {
            // Needs no null check, because the static constructor has assigned the field before
            // any instance exists to run this getter.
            get
            {
                // Returns the array itself, not a copy, so each call and each instance sees the
                // same eighteen elements in index order 0 to 17.
                return AssemblyDataHandlersAttribute.dataHandlers;
            }
        }

        /// <summary>
        /// Runs once, before the first instance of the attribute exists; if any handler constructor
        /// throws here, the type fails to initialize and later uses of the attribute throw
        /// TypeInitializationException.
        /// </summary>
        static AssemblyDataHandlersAttribute()
        {
            // Instantiate the datahandlers that will be placed into the array
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler0 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket));
            // IncidentTemplate through ProcessListing, indexes 1 to 14, use the same handler kind
            // as IncidentTicket at index 0; adding a data type of this kind needs its own variable
            // here and an entry in the array below.
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler1 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTemplate));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler2 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.ServiceQueue));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler3 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.SubTaskAssignment));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler4 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.SubTaskTemplate));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler5 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.ImRelatedAssets));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler6 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.ImRelatedBusinessServices));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler7 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.ServiceQueueAssignment));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler8 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.ImRelatedProcessContacts));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler9 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.ServiceQueueGroupMap));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler10 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.RemediationRequest));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler11 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.Hd6MigratedIncident));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler12 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.CustomerSurvey));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler13 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.AssignmentTarget));
            LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler dataHandler14 = new LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.ProcessListing));
            // Indexes 15 to 17 use EnumValueDataHandler instead, for IncidentRequestChannel,
            // IncidentTask and SurveyCloseCode, so moving a type between the two handler kinds
            // means changing the handler class named on its line.
            LogicBase.Core.Data.DataHandlersAttribute.EnumValueDataHandler dataHandler15 = new LogicBase.Core.Data.DataHandlersAttribute.EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentRequestChannel));
            LogicBase.Core.Data.DataHandlersAttribute.EnumValueDataHandler dataHandler16 = new LogicBase.Core.Data.DataHandlersAttribute.EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTask));
            LogicBase.Core.Data.DataHandlersAttribute.EnumValueDataHandler dataHandler17 = new LogicBase.Core.Data.DataHandlersAttribute.EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.SurveyCloseCode));
            // Element positions match the variable suffixes, for example dataHandler15 sits at
            // index 15; because the field is readonly, it can be assigned only here or in its
            // declaration.
            AssemblyDataHandlersAttribute.dataHandlers = new LogicBase.Core.Data.IDataHandler[] {
                        dataHandler0,
                        dataHandler1,
                        dataHandler2,
                        dataHandler3,
                        dataHandler4,
                        dataHandler5,
                        dataHandler6,
                        dataHandler7,
                        dataHandler8,
                        dataHandler9,
                        dataHandler10,
                        dataHandler11,
                        dataHandler12,
                        dataHandler13,
                        dataHandler14,
                        dataHandler15,
                        dataHandler16,
                        dataHandler17};
        }
    }
}

/*
 * Data handler that reports AssignmentTarget as its DataType and creates new AssignmentTarget
 * values on request.
 */
using System;

using LogicBase.Core.Data;
using LogicBase.Core.Data.TypeConverters;
using  Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace  Alvovio.ServiceDesk.Im.Core.DataTypes
{
    public class AssignmentTargetDataHandler : AbstractDataHandler, IMultipleValueDataHandler
    {
        public override object CreateNew(bool array)
        {
            // With array true it returns a zero-length AssignmentTarget array; otherwise it
            // returns one fresh instance.
            if (array)
                return new AssignmentTarget[] { };
            return new AssignmentTarget();
        }

        /// <summary>
        /// Returns false for every type, so no conversion from another type is offered.
        /// </summary>
        protected override bool CanConvertFrom(Type type)
        {
            return false;
        }
        public override Type DataType
        {
            get { return typeof(AssignmentTarget); }
        }
    }
}

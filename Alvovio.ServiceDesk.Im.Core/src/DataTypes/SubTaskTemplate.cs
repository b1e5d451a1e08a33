/*
 * Names a subtask template and links it to SubTaskAssignment records through the SubTaskTemplateId
 * key; validation returns no reasons.
 */
using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    [RelationalMappingTable("ImSubTaskTemplate")]
    [Serializable]
    public class SubTaskTemplate : AbstractRelationalMappingObject
    {
        [RelationalMappingField("TemplateName")]
        public string TemplateName { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        [RelationalMappingNonOwnedKeyRelationship("SubTaskTemplateId", true, RelationshipUpdatePolicy.LAZY)]
        public SubTaskAssignment[] SubTaskAssignments { get; set; }

        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }
}

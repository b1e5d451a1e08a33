/*
 * Describes service queues and their security group links as mapped records: ServiceQueue carries
 * a name, description, location and an array of ServiceQueueGroupMap entries, each of which holds
 * a group id and name. CommaSeparatedGroupList reads that array to show the groups as one string.
 * ServiceQueueAssignment adds no members of its own, and all three types report no validation
 * reasons.
 */
using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;
using System.Linq;
using Alvovio.ServiceDesk.Im.Core;
using LogicBase.Core.Messaging;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    [RelationalMappingTable("ImServiceQueue")]
    [Serializable]
    public class ServiceQueue : AbstractRelationalMappingObject
    {
        [RelationalMappingField("QueueName")]
        public string QueueName { get; set; }

        [RelationalMappingField("QueueDescription", "nTEXT")]
        public string QueueDescription { get; set; }

        [RelationalMappingNonOwnedKeyRelationship("ImServiceQueueId", true, RelationshipUpdatePolicy.LAZY)]
        public ServiceQueueGroupMap[] SecurityGroups
        {
            get { return _securityGroups; }
            set { _securityGroups = value; }
        }

        /// <summary>
        /// Starts as an empty array, so CommaSeparatedGroupList gives an empty string for a queue
        /// whose groups were never assigned.
        /// </summary>
        private ServiceQueueGroupMap[] _securityGroups = new ServiceQueueGroupMap[0];

        [RelationalMappingField("LocationId")]
        public string LocationId { get; set; }

        [RelationalMappingField("LocationName")]
        public string LocationName { get; set; }

        /// <summary>
        /// Joins the GroupName of each entry in array order with a comma and a space, so groups
        /// Admins and Support give "Admins, Support" and a single group gives its name alone.
        /// </summary>
        public string CommaSeparatedGroupList
        {
            get
            {
                var groupNames = _securityGroups.Select(element => element.GroupName);
                return string.Join(", ", groupNames.ToArray());
            }
        }

        /// <summary>
        /// Returns an empty array, so no value of any field makes a queue invalid here.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }

    [RelationalMappingTable("ServiceQueueAssignment")]
    [Serializable]
    public class ServiceQueueAssignment : AbstractRelationalMappingObject
    {
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }

    [RelationalMappingTable("ServiceQueueGroupMap")]
    [Serializable]
    public class ServiceQueueGroupMap : AbstractRelationalMappingObject
    {
        [RelationalMappingField("GroupId")]
        public string GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        [RelationalMappingField("GroupName")]
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }

        private string groupId;
        private string groupName;
    }
}

using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Cm.Core.DataTypes
{

    /// <summary>
    /// Because of the data structure we must define quite a bit of redunant informationn. To define the configuration of our AbstractRelationalMappingObject we include 
    /// a RelationalMappingTable attribute at the class level. This informs the architecture to map each class instance to an entry in the CmChangeApprovalBoard table. Next we must define
    /// which object properties get mapped to which database fields. Since no simple mapping (direct 1:1 of type) exists between the database and object we must do 
    /// so explicitly by using the RelationalMappingField attribute for eash public property when mapping. For properties with no attribute defined no mapping occurs.
    /// </summary>
    [Serializable]
    [RelationalMappingTable("CmChangeApprovalBoard")]
    public class ChangeApprovalBoard : AbstractRelationalMappingObject
    {

        /// <summary>
        /// These fields map one to one onto CmChangeApprovalBoard columns named by the attributes.
        /// </summary>
        private string _cabName;
        private string _cabDescription;
        /// <summary>
        /// The bool defaults to false, so a board is not an emergency board unless it is set.
        /// </summary>
        private bool _isEmergencyCab;
        /// <summary>
        /// GroupId and GroupName are stored separately, and nothing here keeps them consistent.
        /// </summary>
        private string _groupId;
        private string _groupName;

        /// <summary>
        /// Get and set the cab's name. 
        /// </summary>
        [RelationalMappingField("CabName")]
        public string CabName
        {
            get { return _cabName; }
            set { _cabName = value; }
        }

        /// <summary>
        /// Stored as nTEXT so descriptions are not limited to the default column size.
        /// </summary>
        [RelationalMappingField("CabDescription", "nTEXT")]
        public string CabDescription
        {
            get { return _cabDescription; }
            set { _cabDescription = value; }
        }

        [RelationalMappingField("IsEmergencyCab")]
        public bool IsEmergencyCab
        {
            get { return _isEmergencyCab; }
            set { _isEmergencyCab = value; }
        }

        [RelationalMappingField("GroupId")]
        public string GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }

        [RelationalMappingField("GroupName")]
        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        /// <summary>
        /// Always valid; no field is required.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }
}

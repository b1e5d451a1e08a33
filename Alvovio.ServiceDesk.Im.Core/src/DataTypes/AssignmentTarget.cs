/*
 * Serializable holder for an assignment target, made up of an ID, a name, a display name and an
 * AssignmentType. Each value is exposed through a plain get/set property with no checks.
 */
using System;

namespace  Alvovio.ServiceDesk.Im.Core.DataTypes
{
    /// <summary>
    /// Because of [Serializable], runtime serialization works on these private fields, so renaming
    /// a field changes the serialized form.
    /// </summary>
    [Serializable]
    public class AssignmentTarget
    {
        private string targetId;
        private string targetName;
        private string displayName;
        private AssignmentType assignmentType;

        public string TargetId
        {
            get { return targetId; }
            set { targetId = value; }
        }

        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public AssignmentType AssignmentType
        {
            get { return assignmentType; }
            set { assignmentType = value; }
        }
    }
}

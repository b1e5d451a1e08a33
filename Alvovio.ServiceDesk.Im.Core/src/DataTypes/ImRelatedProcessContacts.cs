/*
 * Serializable data holder for a related process contact: notes, contact type, display name,
 * reference ID and reference name, each a string with a plain get/set property.
 */
using System;

namespace  Alvovio.ServiceDesk.Im.Core.DataTypes
{
    [Serializable]
    public class ImRelatedProcessContacts
    {
        string contactNotes;
        string contactType;
        string displayName;
        string referenceId;
        string referenceName;

    
        public string ContactNotes 
        {
            get { return contactNotes; }
            set { contactNotes = value; }
        }

        public string ContactType 
        {
            get { return contactType; }
            set { contactType = value; }
        }

        public string DisplayName 
        {
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// The property is spelled ReferenceID while its field is referenceId; serializers that
        /// work from property names see ReferenceID.
        /// </summary>
        public string ReferenceID 
        {
            get { return referenceId; }
            set { referenceId = value; }
        }

        public string ReferenceName 
        {
            get { return referenceName; }
            set { referenceName = value; }
        }
    }
}

/*
 * Serializable data holder for a related asset reference: ID, name, type, description, URL and
 * system name. All six are strings with plain get/set properties and no validation.
 */
using System;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    /// <summary>
    /// Because of [Serializable], runtime serialization uses these private field names, so renaming
    /// a field changes the serialized form.
    /// </summary>
    [Serializable]
    public class ImRelatedAssets
    {
        string _referenceId;
        string _referenceName;
        string _referenceType;
        string _description;
        string _url;
        string _systemName;

        public string ReferenceId
        {
            get { return _referenceId; }
            set { _referenceId = value; }
        }

        public string ReferenceName
        {
            get { return _referenceName; }
            set { _referenceName = value; }
        }

        public string ReferenceType
        {
            get { return _referenceType; }
            set { _referenceType = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string SystemName
        {
            get { return _systemName; }
            set { _systemName = value; }
        }
    }
}

/*
 * Serializable data holder for a related business service. It holds the service's name,
 * description, unique service ID, source, owner ID, owner e-mail and owner name, and a URL. All
 * eight values are strings set through plain properties with no checks.
 */
using System;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    [Serializable]
    public class ImRelatedBusinessServices
    {
        /// <summary>
        /// The fields have no initializers, so each stays null until its property is set, and code
        /// reading them must handle null for any of them.
        /// </summary>
        string name;
        string description;
        string serviceUniqueId;
        string source;
        string ownerId;
        string ownerEmail;
        string ownerName;
        string url;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string ServiceUniqueId
        {
            get { return serviceUniqueId; }
            set { serviceUniqueId = value; }
        }

        public string Source
        {
            get { return source; }
            set { source = value; }
        }

        public string OwnerId
        {
            get { return ownerId; }
            set { ownerId = value; }
        }

        public string OwnerEmail
        {
            get { return ownerEmail; }
            set { ownerEmail = value; }
        }

        public string OwnerName
        {
            get { return ownerName; }
            set { ownerName = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }
    }
}

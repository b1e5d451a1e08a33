/*
 * Holds six string values that describe an asset referenced from a change: id, name, type,
 * description, url and system name. It has no base class, no mapping attributes and only the
 * default constructor. Every field therefore starts null until a caller sets it.
 */
namespace Alvovio.ServiceDesk.Cm.Core.DataTypes
{
	using System;

	[Serializable]
	public class CmRelatedAsset
	{
		#region Fields

		private string _referenceId;

		public string ReferenceId
		{
			get
			{
				return _referenceId;
			}
			set
			{
				_referenceId = value;
			}
		}
		private string _referenceName;

		public string ReferenceName
		{
			get
			{
				return _referenceName;
			}
			set
			{
				_referenceName = value;
			}
		}

		private string _referenceType;

		public string ReferenceType
		{
			get
			{
				return _referenceType;
			}
			set
			{
				_referenceType = value;
			}
		}

		private string _description;

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		private string _url;

		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
			}
		}
		private string _systemName;
		public string SystemName
		{
			get
			{
				return _systemName;
			}
			set
			{
				_systemName = value;
			}
		}

		#endregion

	}
}

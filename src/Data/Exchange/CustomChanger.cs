/*
 * Pairs each object of a source data manager with its counterpart in a target one, using two
 * parallel lists that a subclass such as Export fills. GetMatchedObject uses those pairs to find
 * an object's copy, and disposing empties both lists.
 */
using System;
using System.Collections.Generic;
using Kernel.Data.Exchange;

namespace Kernel.Data.Exchange
{
	/// <summary>
	/// Custom class for change
	/// </summary>
	public class CustomChanger : IDisposable
	{
		#region Fields
		/// <summary>
		/// Entry i here and entry i in toObjects form one pair, so both lists must always be
		/// appended together or lookups return the wrong counterpart.
		/// </summary>
		protected List<DMObject> fromObjects = new List<DMObject>();
		protected List<DMObject> toObjects = new List<DMObject>();

		protected DataManager fromDM;
		protected DataManager toDM;
		#endregion

		#region Methods
		/// <summary>
		/// Get matched object
		/// </summary>
		public virtual DMObject GetMatchedObject(DMObject aObject)
		{
			int i = fromObjects.IndexOf(aObject);
			if (i == -1) return null;
			return toObjects[i];
		}
		/// <summary>
		/// Может ли связь быть использована в DE?
		/// </summary>
		public bool CanBeUsedInDE(Kernel.Description.RelationShip aRS)
		{
			return aRS.RoleType == Kernel.Description.eRoleType.Owner && (aRS.DataType == Kernel.Description.eDataType.DataSource || aRS.DataType == Kernel.Description.eDataType.OwnerType);
		}
		#endregion

		public virtual void Dispose()
		{
			this.fromObjects.Clear();
			this.toObjects.Clear();
		}
	}
}

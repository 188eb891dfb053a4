/*
 * Records single changes to data objects so they can be applied, undone or rolled back. Each
 * record captures the object, its list index and its status before and after the change when it is
 * built. Undo restores the old status and the subclass's old value, RollBack puts back the new
 * status, and Apply persists the change. Subclasses cover attribute values, binary contents,
 * links, deletion and creation, each with a display Name built from resource format strings.
 * GroupID, groupAlias and BeginGroup carry grouping information for a record.
 */
using System;
using System.Collections.Generic;
using Kernel.Description;
using System.Windows.Forms;

namespace Kernel.Data
{
	public abstract class CustomModification
	{
		private object tag;
		private bool beginGroup;

		internal int GroupID;
		internal string groupAlias = string.Empty;

		protected int objectIndex;

		protected eObjectStatus NewStatus;
		protected eObjectStatus OldStatus;

		internal abstract void Apply();

		/// <summary>
		/// Must be built after the object's status has changed, since NewStatus is read from
		/// aObject.Status while the prior status arrives as aOldStatus. objectIndex keeps the
		/// position at that moment so an undo can move the object back.
		/// </summary>
		internal CustomModification(DMObject aObject, eObjectStatus aOldStatus)
		{
			Object = aObject;
			objectIndex = aObject.Index;
			NewStatus = aObject.Status;
			OldStatus = aOldStatus;
		}

		internal virtual void Undo()
		{
			Object.Status = OldStatus;
		}

		/// <summary>
		/// Restores only the status recorded after the change; values are not re-applied.
		/// </summary>
		internal void RollBack()
		{
			Object.Status = NewStatus;
		}

		internal virtual void Commit()
		{}

		public DMObject Object { get; private set; }

		public abstract string Name { get; }

		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		public bool BeginGroup
		{
			get
			{
				return beginGroup;
			}
			internal set
			{
				beginGroup = value;
			}
		}
	}

	public class ValueChanged : CustomModification
	{
		internal ValueChanged(DMObject aObject, Kernel.Description.Attribute aDesciptor, eObjectStatus aOldStatus,
			object aOldValue, object aNewValue) : base(aObject, aOldStatus)
		{
			Desciptor = aDesciptor;
			OldValue = aOldValue;
			NewValue = aNewValue;
		}

		public Kernel.Description.Attribute Desciptor { get; private set; }

		public object OldValue { get; private set; }
		public object NewValue { get; private set; }

		/// <summary>
		/// Saves the object unless it has since been deleted.
		/// </summary>
		internal override void Apply()
		{
			if (!Object.Deleted)
				Object.Save();
		}

		/// <summary>
		/// Restores the status first, then writes the old value by the attribute's vlIndex. If the
		/// list is sorted by this attribute, it moves the object back to its recorded index. It
		/// raises OnUndoValueChange last, once the value and the position are final.
		/// </summary>
		internal override void Undo()
		{
			base.Undo();
            Object.InternalSetValue(Desciptor.vlIndex, OldValue);

			if (Object.Descriptor.SortType != eSortType.None && Desciptor == Object.Descriptor.SortAttribute)
				Object.SetPosition(objectIndex);

			Object.OnUndoValueChange(Desciptor);
		}

		/// <summary>
		/// Both values are converted into the data manager's unit system. For attributes with a
		/// value list, the raw values are cast to byte and shown as their labels. Null shows as
		/// cs_Null.
		/// </summary>
		public override string Name
		{
            get {
                object newValue = UnitSystem.GetValueInUS(Object.DataManager.UnitSystem, Desciptor, NewValue); 
                object oldValue = UnitSystem.GetValueInUS(Object.DataManager.UnitSystem, Desciptor, OldValue);
                if (Desciptor.ValueList.Length > 0)
                {
                    newValue = NewValue == null ? null : ValueLabelPair.GetPair(Desciptor.ValueList, (byte)NewValue).Label;
                    oldValue = OldValue == null ? null : ValueLabelPair.GetPair(Desciptor.ValueList, (byte)OldValue).Label;
                }
                return string.Format(Resource.cs_ModName_ValueChanged_fmt4, Object, Desciptor.Name, oldValue==null?Resource.cs_Null:oldValue, newValue==null?Resource.cs_Null:newValue);
            }
		}
	}

	public class BinaryDataChanged : ValueChanged
	{
		internal BinaryDataChanged(DMObject aObject, Kernel.Description.Attribute aDesciptor, eObjectStatus aOldStatus,
			object aOldValue) : base(aObject, aDesciptor, aOldStatus, aOldValue, null) { }

		/// <summary>
		/// Sets the status directly instead of calling base.Undo and writes the old array into the
		/// object's existing BinaryData instance.
		/// </summary>
		internal override void Undo()
		{
			Object.Status = OldStatus;
			((BinaryData)Object.GetValue(Desciptor, false)).InternalSetArray(OldValue);
			Object.OnUndoValueChange(Desciptor);
		}

        public override string Name
        {
            get { return string.Format(Resource.cs_ModName_ValueChanged_fmt2, Object, Desciptor.Name); }
        }
	}

	public class LinkChanged : CustomModification
	{
		internal LinkChanged(DMObject aObject, eObjectStatus aOldStatus, Kernel.Description.RelationShip aDescriptor,
			long aOldValue, DMObject aNewValue) : base(aObject, aOldStatus)
		{
			Desciptor = aDescriptor;
			OldValue = aOldValue;
			NewValue = aNewValue;
		}

		public Kernel.Description.RelationShip Desciptor { get; private set; }

		public long OldValue { get; private set; }
		public DMObject NewValue { get; private set; }

		/// <summary>
		/// Reads the current link target, which after an undo can differ from NewValue.
		/// </summary>
		public DMObject LinkedObject { get { return Object.GetLink(Desciptor).Object; } }

		internal override void Apply()
		{
			if (!Object.Deleted)
				Object.Save();
		}

		/// <summary>
		/// Restores the old linked object by its numeric ID, while NewValue keeps the object that
		/// was linked by the change.
		/// </summary>
		internal override void Undo()
		{
			base.Undo();
			Object.GetLink(Desciptor).InternalSetObjectID(OldValue);
		}

		public override string Name
		{
			get { return string.Format(Resource.cs_ModName_LinkChanged_fmt3, Object, Desciptor.Name, NewValue == null ? Resource.cs_Null : NewValue.ToString()); }
		}
	}

	public class ObjectDeleted : CustomModification
	{
		internal ObjectDeleted(DMObject aObject, eObjectStatus aOldStatus) : base(aObject, aOldStatus) { }

		public override string Name
		{
			get { return string.Format(Resource.cs_ModName_DeletedObject_fmt, Object.ToString()); }
		}

		/// <summary>
		/// Only objects of the DataSource data type are removed from DataManager.DataSource; for
		/// other types Apply does nothing.
		/// </summary>
		internal override void Apply()
		{
			if (Object.DataType == Description.eDataType.DataSource)
				Object.DataManager.DataSource.DeleteData(Object);
		}

		/// <summary>
		/// Brings back the old status and returns the object to the list index it had when deleted.
		/// </summary>
		internal override void Undo()
		{
			base.Undo();
            Object.SetPosition(objectIndex);
		}
	}

	public class ObjectCreated : CustomModification
	{
		/// <summary>
		/// No prior status exists for a new object, so UnKnown is recorded.
		/// </summary>
		internal ObjectCreated(DMObject aObject) : base(aObject, eObjectStatus.UnKnown) { }

		internal override void Apply()
		{
			if (!Object.Deleted)
				Object.Save();
		}

		#region CustomModification Members

		public override string Name
		{
            get { return string.Format(Resource.cs_ModName_ObjectCreated_fmt, Object); }
		}

        /// <summary>
        /// Removes the object from its list's fObjects and marks it Deleted without calling
        /// base.Undo, so OldStatus is never applied.
        /// </summary>
        internal override void Undo()
        {
            Object.List.fObjects.Remove(Object);
            Object.Status = eObjectStatus.Deleted;
        }

		#endregion
	}

	/// <summary>
	/// Carries only a name and can be built only inside this assembly.
	/// </summary>
	public class GroupDescriptor
	{
		internal GroupDescriptor(string aName)
		{
			Name = aName;
		}

		public string Name { get; private set; }
	}
}

/*
 * Holds the value of one binary attribute of a DMObject and routes every change through the
 * object's data manager. Subclasses decide how raw bytes map to a typed value by overriding
 * InternalSetArray and GetArray. Assigning Value checks data-source access, then runs
 * GroupChangeValue as a grouped action, while SetArray decodes raw bytes directly. Both paths
 * record the previous bytes and status in a BinaryDataChanged entry and mark a saved owner as
 * changed.
 */
using System;
using System.Drawing.Imaging;

namespace Kernel
{
  using Kernel.Description;
  using Kernel.Data;

	/// <summary>
	/// Класс предназначен для хранения бинарных данных.
	/// </summary>
	public class BinaryData
	{
    private DMObject fOwner;
    /// <summary>
    /// Владелец аттрибута
    /// </summary>
    internal DMObject Owner
    {
      get { return fOwner; }
    }

    private Kernel.Description.Attribute descriptor;
    /// <summary>
    /// Дескриптор атрибута
    /// </summary>
    internal Kernel.Description.Attribute Descriptor
    {
      get { return descriptor; }
    }

    protected object value;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="aOwner">Объект создавший аттрибут</param>
    /// <param name="aDescriptor">Дескриптор аттрибута</param>
    public BinaryData(DMObject aOwner, Kernel.Description.Attribute aDescriptor)
		{
      fOwner = aOwner;
      descriptor = aDescriptor;
		}

    internal virtual void InternalSetArray(object aValue)
    {
      // Stores a copy, so later changes to the caller's array don't reach the stored value; null
      // or a non-array becomes an empty array.
      byte[] lData = aValue as byte[];
      if (lData == null)
        value = new byte[0];
      else
        value = (byte[])lData.Clone();
    }

    protected virtual object GetValue()
    {
      return value;
    }

    protected virtual object GroupChangeValue(object aData)
    {
      eObjectStatus lStatus = Owner.Status;
      // The old bytes and status are captured before the value is replaced, so the change record
      // can restore them.
      byte[] lOldValue = GetArray();
      value = aData;

      if (Owner.Status == eObjectStatus.Saved)
        Owner.Status = eObjectStatus.Changed;

      Owner.DataManager.Modifications.Add(
        new BinaryDataChanged(Owner, Descriptor, lStatus, lOldValue));

      return null;
    }

    public virtual byte[] GetArray()
    {
      return value as byte[];
    }

    public void SetArray(byte[] aValue)
    {
      eObjectStatus lStatus = Owner.Status;
      byte[] lOldValue = GetArray();
      InternalSetArray(aValue);

      if (Owner.Status == eObjectStatus.Saved)
        Owner.Status = eObjectStatus.Changed;

      Owner.DataManager.Modifications.Add(
        new BinaryDataChanged(Owner, Descriptor, lStatus, lOldValue));
    }

    public static Type ValueType
    {
      get { return typeof(byte[]); }
    }

    public object Value
    {
      get { return GetValue(); }
      set
      {
        // This is a reference comparison: only the same instance is skipped, and an equal but
        // separate array still counts as a change.
        if (this.value == value)
          return;

        if (Owner.DataManager.DataAccessController != null &&
            Owner.DataType == eDataType.DataSource)
        {
          string lMessage = "";
          if (!Owner.DataManager.DataAccessController.CanChangeObject(Owner, out lMessage))
            throw new ObjectValueChangeException(Owner, Descriptor.Code, lMessage);
        }

        Owner.DataManager.ExecuteActionAsGroup(GroupChangeValue, value);
      }
    }
	}
}

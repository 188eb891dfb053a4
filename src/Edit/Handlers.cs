/*
 * Links one child control of a CustomForm to the data model; the file also holds an event-args
 * class and a binding source over DMObject data. At construction a handler decodes its control's
 * name into a kind (attribute, relationship, function or none), a descriptor and a Code, and reads
 * extra settings from the control's Tag in connection-string form. The form drives it through
 * ObjectToControl, RefreshData, ClearControl and SetReadOnly, which wrap the Internal* hooks that
 * subclasses override. The Reading flag raised around loads lets ControlChanged skip write-backs
 * caused by the load itself.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data.Common;
using Kernel.Data;
using Kernel;
using Kernel.Description;
using System.Collections.Generic;

namespace Kernel.Edit
{
  /// <summary>
  /// Allow is the only settable member, so event subscribers decide whether moving from Current to
  /// Selecting is permitted.
  /// </summary>
  public class ObjectAllowEventArgs : EventArgs
  {
    public ObjectAllowEventArgs(DMObject aCurrent, DMObject aSelecting, bool aAllow)
    {
      Current = aCurrent;
      Selecting = aSelecting;
      Allow = aAllow;
    }

    public DMObject Current { get; private set; }
    public DMObject Selecting { get; private set; }
    public bool Allow { get; set; }
  }

  [HandlerForComponent(typeof(Control), typeof(CustomHandler))]
  public class CustomHandler : IDisposable
  {
    /// <summary>
    /// Filled from Control.Tag in key=value; form, for example a Tag of PathToObject=a.b gives one
    /// key that Object follows.
    /// </summary>
    public DbConnectionStringBuilder Settings = new DbConnectionStringBuilder();
    private string code;
    /// <summary>
    /// Holds the read-only state the control had before the form first forced it read-only; null
    /// while no override is active.
    /// </summary>
    bool? initialReadOnly;

    /// <summary>
    /// Construction requires Owner.DataManager to be set already, because the control name is
    /// parsed against its DataModel.
    /// </summary>
    public CustomHandler(Control aControl, CustomForm aOwner)
    {
      Control = aControl;
      Owner = aOwner;
      HandlerType = eHandlerType.None;
      ConnectToDataModel();
    }

    public virtual void Dispose()
    {
      Control = null;
      Owner = null;
      Descriptor = null;
    }

    public string Code
    {
      get { return code; }
    }

    /// <summary>
    /// The name is split on '_'. If the first part contains "attr", parts 2 and 3 name the entity
    /// and attribute (for example attr_E_A gives attribute A of entity E), or "Custom" and a plain
    /// string code; such names need at least three parts. With "rshp" or "func", everything after
    /// the first underscore is the relationship or function code, so rshp_A_B gives relationship
    /// "A_B".
    /// </summary>
    public static eHandlerType ParseName(DataModel aDataModel, string aName, out object aDescriptor)
    {
      aDescriptor = null;
      string[] lMatches = aName.Split(new char[] { '_' });

      if (lMatches[0].IndexOf("attr") != -1)
      {
        if (lMatches[1] != "Custom")
          aDescriptor = aDataModel.Entities[lMatches[1]].Attributes[lMatches[2]];
        else
          aDescriptor = lMatches[2];
        return eHandlerType.Attribute;
      }

      if (lMatches[0].IndexOf("rshp") != -1)
      {
        aDescriptor = aDataModel.RelationShips[aName.Substring(aName.IndexOf('_') + 1)];
        return eHandlerType.RelationShip;
      }

      if (lMatches[0].IndexOf("func") != -1)
      {
        aDescriptor = aName.Substring(aName.IndexOf('_') + 1);
        return eHandlerType.Function;
      }

      return eHandlerType.None;
    }

    /// <summary>
    /// For Custom attributes the descriptor stays null and Code is the raw string. None handlers
    /// return before Tag is read, so their settings stay empty.
    /// </summary>
    private void ConnectToDataModel()
    {
      object obj;
      HandlerType = ParseName(Owner.DataManager.DataModel, Control.Name, out obj);
      switch (HandlerType)
      {
        case eHandlerType.Attribute:
        case eHandlerType.RelationShip:
          Descriptor = obj as CustomDescription; 
          if (obj is CustomDescription)
            code = Descriptor.Code;
          else if (obj is string)
            code = obj.ToString();
          break;
        case eHandlerType.Function:
          code = obj.ToString();
          break;
        case eHandlerType.None:
          return;
      }

      if (Control.Tag != null && !Control.Tag.Equals(string.Empty))
        Settings.ConnectionString = Control.Tag.ToString();
    }

    /// <summary>
    /// Binds the handler to a relationship supplied directly rather than taken from the control
    /// name, then re-runs InitializeComponent.
    /// </summary>
    public void ConnectToDataModel(RelationShip aDescriptor, string aSettings)
    {
      HandlerType = eHandlerType.RelationShip;
      code = aDescriptor.Code;
      Descriptor = aDescriptor;
      Settings.ConnectionString = aSettings;
      InitializeComponent();
    }

    /// <summary>
    /// Subclasses attach this to their controls' change events; changes made while Reading, during
    /// a load or a clear, are not written back.
    /// </summary>
    protected void ControlChanged(object sender, EventArgs e)
    {
      if (!Reading)
        ControlToObject();
    }
    protected virtual void ControlToObject()
    {
    }

    protected virtual void InternalObjectToControl()
    {
    }

    protected virtual void InternalClearControl()
    {
    }

    protected virtual bool InternalGetReadOnly()
    {
      return false;
    }

    protected virtual void InternalSetReadOnly(bool aValue)
    {
    }

    protected internal virtual void InitializeComponent()
    {
    }

    /// <summary>
    /// The base refresh only re-reads the list of a calculated object, and it dereferences Object,
    /// so it needs a non-null object; CustomForm.RefreshData clears handlers without one instead of
    /// calling this.
    /// </summary>
    public virtual void RefreshData()
    {
      if (Object.DataType == eDataType.Calculated)
        Object.List.ReadData();
    }

    public bool Reading { get; private set; }

    /// <summary>
    /// A null object clears the control. In either case the owner then enables the control only if
    /// an object exists.
    /// </summary>
    public void ObjectToControl()
    {
      if (Object == null)
        ClearControl();
      else
      {
        Reading = true;
        try
        {
          InternalObjectToControl();
        }
        finally
        {
          Reading = false;
        }
      }
      Owner.SetEnableHandler(this, Object != null);
    }

    public void ClearControl()
    {
      Reading = true;
      try
      {
        // Plain controls (HandlerType None) are left untouched unless the handler is a
        // CustomFormHandler, whose nested form must still drop its object.
        if (HandlerType != eHandlerType.None || this is CustomFormHandler)
          InternalClearControl();
      }
      finally
      {
        Reading = false;
      }
    }

    public Control Control { get; private set; }
    public CustomForm Owner { get; private set; }

    public DMObject Object
    {
      // Resolved on every read rather than cached, so it always follows the owner's current
      // object.
      get
      {
        object obj;
        DMObject result = Owner.GetCustomComponentObject(Control);
        if (result != null && Settings.TryGetValue("PathToObject", out obj)) //Если компонент в контроле состоит из кучи составных частей, то как достать нужный объект если у нас только его код ?
          result = result.ObjectByPath(obj.ToString());                   //Код - должен быть полный путь к объекту.
        return result;
      }
    }

    public eHandlerType HandlerType { get; private set; }

    public CustomDescription Descriptor { get; private set; }
    public RelationShip RelationShip
    {
      get
      { return Descriptor as RelationShip; }
    }

    public Kernel.Description.Attribute Attribute
    {
      get
      { return Descriptor as Kernel.Description.Attribute; }
    }

    /// <summary>
    /// The control's own read-only state is remembered the first time read-only is forced and is
    /// ORed back in. For example, with the control initially read-only: SetReadOnly(true) sets
    /// true, then SetReadOnly(false) sets true | false = true and clears the remembered value.
    /// </summary>
    public void SetReadOnly(bool aValue)
    {
      if (aValue && !initialReadOnly.HasValue)
        initialReadOnly = InternalGetReadOnly();
      InternalSetReadOnly(initialReadOnly.GetValueOrDefault() | aValue);
      if (!aValue)
        initialReadOnly = null;
    }

    public virtual bool IsMakedBy(CustomModification aModification)
    {
      return false;
    }
  }


  /// <summary>
  /// Column descriptors come from the data model's PropertyCollection instead of the item type.
  /// </summary>
  public class HandlerBindingSource : BindingSource
  {
    /// <summary>
    /// A DMObjectList uses Entity_2 of its descriptor, a DMObject its own descriptor, and any other
    /// IList its first item cast to DMObject. An empty IList or any other source yields null.
    /// </summary>
    public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
    {
      PropertyDescriptorCollection result = null;
      if (DataSource != null)
      {
        if (DataSource is DMObjectList)
          result = (DataSource as DMObjectList).Descriptor.Entity_2.PropertyCollection;
        else 
          if (DataSource is DMObject)
            result = (DataSource as DMObject).Descriptor.PropertyCollection;
        else
          if (DataSource is System.Collections.IList)
            if ((DataSource as System.Collections.IList).Count > 0)
              result = ((DataSource as System.Collections.IList)[0] as DMObject).Descriptor.PropertyCollection;
      }
      return result;
    }

    /// <summary>
    /// Only DMObjectList sources can add rows.
    /// </summary>
    public override bool AllowNew
    {
      get
      {
        return DataSource is DMObjectList;
      }
    }

    /// <summary>
    /// The item is created through the list, and ItemAdded is raised at its position so that bound
    /// views show it.
    /// </summary>
    public override object AddNew()
    {
      DMObject result = (DataSource as DMObjectList).New();
      OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, IndexOf(result)));
      return result;
    }
  }
}

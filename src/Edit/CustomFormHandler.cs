/*
 * Embeds one CustomForm inside another as a single handled control. For a relationship-named
 * control it shows the first child of the owner's object along the relationship Code; otherwise
 * the nested form refreshes itself. Read-only, clearing and modification lookup are all forwarded
 * to the nested form.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System;
using Kernel.Data;


namespace Kernel.Edit
{
  [HandlerForComponent(typeof(CustomForm), typeof(CustomFormHandler))]
  public class CustomFormHandler : CustomHandler
  {
    public CustomFormHandler(Control aControl, CustomForm aOwner)
      : base(aControl, aOwner) { }
    protected override void InternalSetReadOnly(bool aValue)
    {
      Control.ReadOnly = aValue;
    }

    protected override void InternalObjectToControl()
    {
      if (HandlerType == eHandlerType.RelationShip)
        Control.Object = Owner.Object.Childs(Code).First;
    }

    protected internal override void InitializeComponent()
    {
      Control.InitializeHandlers(Control);
      Control.Show();
    }

    public new CustomForm Control
    {
      get
      {
        return base.Control as CustomForm;
      }
    }

    protected override void InternalClearControl()
    {
      Control.Object = null;
    }

    public override void RefreshData()
    {
      // The child is reassigned only when the first related object differs from the one shown;
      // otherwise the nested form refreshes in place.
      if (HandlerType == eHandlerType.RelationShip && Control.Object != Owner.Object.Childs(Code).First)
        InternalObjectToControl();
      else
        Control.RefreshData();
    }

    public override bool IsMakedBy(CustomModification aModification)
    {
      return Control.FindModificationPlace(aModification);
    }
  }
}

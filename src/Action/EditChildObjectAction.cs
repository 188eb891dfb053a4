/*
 * Opens an editor on the single child record of a one-to-one relation list inside an OK/Cancel
 * dialog, creating that record first if the list is empty. OK is accepted only when the child
 * passes Check.
 */
using System;
using Kernel.Data;
using Kernel.Description;
using Kernel.Edit;
using System.Windows.Forms;

namespace Kernel.Action
{
	[Action("Add & Edit Child Object", "{e95fefa2-569a-36fe-ae08-9a49a0f30438}")]
	public class EditChildObjectAction : CustomAction
	{
		private DMObjectList list;

		public override bool CanApply(object aData)
		{
			return aData is DMObjectList && ((DMObjectList)aData).Descriptor.RelationType == eRelationType.OneToOne;
		}

		protected override bool InternalExecute(DataManager aDataManger, object aData)
		{
			list = aData as DMObjectList;
			if (list.Count == 0)
				list.New();
            // The editor type comes from the child's descriptor code and must derive from
            // CustomForm. DataManager is set and the form activated before Object is assigned.
            CustomForm editor = Activator.CreateInstance(EditorForEntity.GetEditor(list.First.Descriptor.Code)) as CustomForm;
            editor.DataManager = aDataManger;
			editor.ActivateForm();
			editor.Show();
			editor.Object = list.First;
			return (frmActionDialog.Execute(list == null ? Name : list.Descriptor.Name, new OnButtonClick(OnPressButton), ActionDialogButton.OKCancel, editor) == ActionDialogResult.OK);
		}

		/// <summary>
		/// Returning false after showing the check error keeps the dialog open; Cancel and other
		/// buttons always close it.
		/// </summary>
		public bool OnPressButton(ActionDialogResult aButton)
		{
			if (aButton == ActionDialogResult.OK)
				try
				{					
					list.First.Check();					
					return true;
				}
				catch (Exception x)
				{
					MessageBox.Show(x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
			else
				return true;
		}
		
	}
}

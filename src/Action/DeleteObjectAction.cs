/*
 * Offers deletion of one DMObject as a user action. It applies to any DMObject whose data type is
 * not Calculated, asks the user to confirm, and deletes only on Yes.
 */
using System;
using Kernel.Data;
using System.Windows.Forms;

namespace Kernel.Action
{
	[Action("Delete Object", "{D64406AD-47B7-4eec-BD3C-C161907E0BE7}")]
	public class DeleteObjectAction : CustomAction
	{
		public override bool CanApply(object aData)
		{
			return (aData is DMObject) && ((DMObject)aData).DataType != Description.eDataType.Calculated;
		}

		protected override bool InternalExecute(DataManager aDataManger, object aData)
		{
			if (MessageBox.Show(string.Format(Resource.q_fmt_DeleteObject, (DMObject)aData),
				Resource.Confirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				((DMObject)aData).Delete();
				// Returning true reports the action as done; answering No returns false and leaves
				// the object untouched.
				return true;
			}
			else
				return false;
		}
	
		public override string Name
		{
			get
			{
				return Resource.DeleteObject;
			}
		}
	}
}

/*
 * Shows the Error text of a DMObjectList in an error box. The action applies only when that text
 * is not empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Data;
using System.Windows.Forms;

namespace Kernel.Action
{
	[Action("Show Objects List Error", "{F0D46BB8-3F4F-4740-95E1-456064C86441}")]
	public class ShowCalcListErrorAction : CustomAction
	{
		protected override bool InternalExecute(DataManager aDataManger, object aData)
		{
			MessageBox.Show((aData as IDataErrorInfo).Error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return true;
		}

		public override bool CanApply(object aData)
		{
			// Depends on DMObjectList implementing IDataErrorInfo. Only the empty string is
			// excluded, so a null Error still counts as an error.
			return aData is DMObjectList && (aData as IDataErrorInfo).Error != string.Empty;
		}

		public override string Name
		{
			get
			{
				return Resource.ShowObjectsListError;
			}
		}
	}
}

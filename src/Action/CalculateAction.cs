/*
 * Runs a calculation on data. IProgressProcess objects run through the shared Controller when one
 * is set, or directly with a null argument otherwise. Other ICalculate objects are executed and
 * always reported as successful.
 */
using System;

namespace Kernel.Action
{
	[Action("Calculate Specific Data", "{186C50D6-6E77-4e51-9530-C04D081FD3B0}")]
	public class CalculateAction : CustomAction
	{
		public override bool CanApply(object aData)
		{
			return
                aData is Data.ICalculate
                || aData is IProgressProcess;
		}

        protected override bool InternalExecute(Data.DataManager aDataManger, object aData)
		{
			// The IProgressProcess test comes first, so data implementing both interfaces runs as
			// a progress process.
			if (aData is IProgressProcess)
			{
                if (CustomAction.Controller != null) {
                    return Controller.Run(aData as IProgressProcess);
				}
                else
                    return (aData as IProgressProcess).Run(null);
			}
			else
			{
				(aData as Data.ICalculate).Execute();
				return true;
			}
		}
        /// <summary>
        /// For a progress process, its Description becomes the action's name.
        /// </summary>
        public override string Name
        {
            get
            {
                return Data is IProgressProcess ?
                    (Data as IProgressProcess).Description : base.Name;
            }
        }
    }
}

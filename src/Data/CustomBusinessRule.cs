/*
 * Base for business-rule implementations and the exceptions they raise. A BusinessRule descriptor
 * supplies its implementation through GetRealisation. The base Check always passes, CanCorrect
 * refuses and Correct does nothing, so subclasses override them. CheckAndCorrect chains them: a
 * failing rule is corrected when correction is possible and the user is either not asked or
 * accepts. Otherwise it raises BRException with the rule's message, and the static helpers look a
 * rule up by name in the object's data model.
 */
using Kernel.Description;
using System.Windows.Forms;

namespace Kernel.Data
{
	public class BRException : KernelException
	{
		public BRException(BusinessRule aBusinessRule)
			: base(GetMessage(aBusinessRule))
		{
			businessRule = aBusinessRule;
		}

		public BRException(BusinessRule aBusinessRule, string aMessage)
			: base(aMessage)
		{
			businessRule = aBusinessRule;
		}

		private BusinessRule businessRule;

		public static string GetMessage(BusinessRule aBusinessRule)
		{
			return string.Format(Resource.err_fmt_BusinessRule, aBusinessRule.Name);
		}
	}

    /// <summary>
    /// The message combines the rule name with the data source's string form through a resource
    /// format.
    /// </summary>
    public class BRCantBeApliedException : BRException
    {
        public BRCantBeApliedException(BusinessRule aBusinessRule, object aDataSource) :
            base(aBusinessRule, GetMessage(aBusinessRule, aDataSource))
        {dataSource = aDataSource;}
        private object dataSource;

        public static string GetMessage(BusinessRule aBusinessRule, object aDataSource)
        { return string.Format(Resource.BRCantBeAplied_fmt2, aBusinessRule.Name, aDataSource); }
    }
	public abstract class CustomBusinessRule
	{
		#region Checking

		/// <summary>
		/// Время вызова — пересчет в объекте, установка значения в объекте. Порядок вызова не определен
		/// </summary>
		public virtual bool Check(BusinessRule aBusinessRule,  object aDataSource)
		{
			return true;
		}

		/// <summary>
		/// Возвращает true, в случае, если бизнес-правило можно проверить при пересчете дочернего объекта в бизнес-правилах родительского. Пересчет может быть как 
		/// непосредственно выполнен, так и быть отложенным
		/// </summary>
		public virtual bool CanCheckChild(BusinessRule aBusinessRule, CustomModification aModification)
		{ return false;}

		public virtual string GetMessage(BusinessRule aBusinessRule, object aDataSource)
		{
			return aBusinessRule.Name;
		}

		/// <summary>
		/// Check runs first, then CanCorrect, then the optional OK/Cancel prompt. Cancel throws
		/// exactly as an uncorrectable failure does. After Correct the rule is not checked again
		/// here.
		/// </summary>
		public void CheckAndCorrect(BusinessRule aBusinessRule, object aDataSource, bool aAskToCorrect)
		{
			if (!Check(aBusinessRule, aDataSource))
			{
				if (CanCorrect(aBusinessRule, aDataSource))
				{
					if (!aAskToCorrect || MessageBox.Show(BRException.GetMessage(aBusinessRule) + "." + Resource.qs_AutoCorrect, "Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
						Correct(aBusinessRule, aDataSource);
					else
						throw new BRException(aBusinessRule, aBusinessRule.GetRealisation().GetMessage(aBusinessRule, aDataSource));
				}
				else
					throw new BRException(aBusinessRule, aBusinessRule.GetRealisation().GetMessage(aBusinessRule, aDataSource));
			}
		}

		/// <summary>
		/// Looks the rule up by name in the object's data model; the object itself is the data
		/// source.
		/// </summary>
		public static void CheckAndCorrect(string aBusinessRule, DMObject aObject, bool aAskToCorrect)
		{
			BusinessRule BR = aObject.DataManager.DataModel.BusinessRules[aBusinessRule];
			BR.GetRealisation().CheckAndCorrect(BR, aObject, aAskToCorrect);
		}

		public virtual bool CanCorrect(BusinessRule aBusinessRule, object aDataSource)
		{
			return false;
		}

		public virtual void Correct(BusinessRule aBusinessRule, object aDataSource)
		{}
		
		/// <summary>
		/// Unlike CheckAndCorrect, this never tries a correction and throws ObjectCustomException
		/// rather than BRException. It looks the rule up by name three times in the same data
		/// model.
		/// </summary>
		public static void Check(string aBusinessRule, DMObject aObject)
		{
			BusinessRule BR = aObject.DataManager.DataModel.BusinessRules[aBusinessRule];
			CustomBusinessRule CBR = BR.GetRealisation();

			if (!CBR.Check(aObject.DataManager.DataModel.BusinessRules[aBusinessRule], aObject))
				throw new ObjectCustomException(aObject, CBR.GetMessage(aObject.DataManager.DataModel.BusinessRules[aBusinessRule], aObject));
		}
		#endregion
	}
}

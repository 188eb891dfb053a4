/*
 * Runs value checks declared on attributes. The static CustomCheck.Check methods pick a checker
 * from the descriptor's CheckType, where only Bounds builds one. One overload throws
 * CheckException for a candidate value; the other reports the object's stored value as an error
 * string. BoundsCheck reads MinValue, MaxValue and BoundsRule from the descriptor's Data strings
 * and converts them to the attribute's value type. It hands the comparison and the message text to
 * ObjectValueOutOfBoundsException. A null value always passes, and CustomDataAccessController
 * declares permission queries for reading, changing, deleting and creating objects.
 */
using System;
using Kernel.Description;
using System.Globalization;

namespace Kernel.Data
{
    //CustomCheck не должен реализовывать ICalculate, 
    //как не должен реализовывать и и другие интерфейсы
	public class CheckException : ApplicationException
	{
		/// <summary>
		/// Keeps the failing checker so a handler can reach the descriptor, object and attribute
		/// behind the message.
		/// </summary>
		public CheckException(CustomCheck aCheck, string aMessage) : base(aMessage)
		{
			Check = aCheck;		
		}

		public CustomCheck Check { get; private set; }		
	}

    public abstract class CustomDataAccessController
    {
        public abstract bool CanReadObjects(DMObjectList aList);
        public abstract bool CanDeleteObject(DMObject aObject, out string aReason);
        public abstract bool CanChangeObject(DMObject aObject, out string aReason);
        public abstract bool CanCreateObject(DMObjectList aList, out string aReason);
    }

	public abstract class CustomCheck
	{
		protected Check descriptor;

		protected DMObject _object;

		protected Kernel.Description.Attribute attribute;

		protected abstract bool Check(object aValue);

		protected abstract string Message { get; }

		protected internal CustomCheck(Check aDescriptor, DMObject aObject, Kernel.Description.Attribute aAttribute)
		{
			descriptor = aDescriptor;
			_object = aObject;
			attribute = aAttribute;
		}
		/// <summary>
		/// Validates a candidate value before it is stored. Null passes without any check, and any
		/// CheckType other than Bounds passes because no checker is built.
		/// </summary>
		public static void Check(Check aDescriptor, DMObject aObject, Kernel.Description.Attribute aAttribute, object aValue)
		{
			if (aValue == null)
				return;

			CustomCheck checker = null;
			switch (aDescriptor.CheckType)
			{
				case (CheckTypes.Bounds):
					checker = new BoundsCheck(aDescriptor, aObject, aAttribute);
					break;
            }
			if (checker != null && !checker.Check(aValue))			
				throw new CheckException(checker, checker.Message);			
		}
		/// <summary>
		/// Validates the value the object already holds (GetValue with true) and returns false with
		/// the checker's message. When the descriptor's Comment is not null or empty, it is
		/// appended after ". ", so message "X" with comment "Y" gives "X. Y".
		/// </summary>
		public static bool Check(Check aDescriptor, DMObject aObject, Kernel.Description.Attribute aAttribute, out string aError)
		{
			object val = aObject.GetValue(aAttribute, true);
			aError = string.Empty;
			if (val == null)
				return true;
			CustomCheck checker = null;
			switch (aDescriptor.CheckType)
			{
				case (CheckTypes.Bounds):
					checker = new BoundsCheck(aDescriptor, aObject, aAttribute);
					break;
			}
			if (checker != null && !checker.Check(val))
			{
				aError = checker.Message;
				if (aDescriptor.Comment != string.Empty && aDescriptor.Comment != null)
					aError = string.Format("{0}. {1}", aError, aDescriptor.Comment);
				return false;
			}
			return true;
		}		
	}

	public class BoundsCheck : CustomCheck
	{
		protected internal BoundsCheck(Check aDescriptor, DMObject aObject, Kernel.Description.Attribute aAttribute) :
			base(aDescriptor, aObject, aAttribute) { }

		#region Моя логика
		private object MinValue
		{
			get
			{
				return GetBound("MinValue");
			}
		}

		private object MaxValue
		{
			get
			{
				return GetBound("MaxValue");
			}
		}
		/// <summary>
		/// A missing BoundsRule key defaults to IncludeBoth. A string that names no BoundsRules
		/// member makes Enum.Parse throw.
		/// </summary>
		private BoundsRules BoundsRule
		{
			get
			{
				string  Val;
				descriptor.Data.TryGetValue("BoundsRule", out Val);
				if (Val != null)
					return (BoundsRules)Enum.Parse(typeof(BoundsRules), Val);
				else
					return BoundsRules.IncludeBoth;
			}
		}
		/// <summary>
		/// A missing key or a null string yields null. TimeSpan attributes use TimeSpan.Parse;
		/// other types use Convert.ChangeType with the invariant culture, so "1.5" reads as one and
		/// a half whatever the user's locale.
		/// </summary>
		private object GetBound(string aCode)
		{
			string Val;

			if (descriptor.Data.TryGetValue(aCode, out Val) && Val!=null)
				if (attribute.ValueType.Equals(typeof(TimeSpan)))
					return TimeSpan.Parse(Val);
				else
					return Convert.ChangeType(Val, attribute.ValueType, CultureInfo.InvariantCulture);
			else
				return null;
		}
		#endregion	
		
		
		

		/// <summary>
		/// The bounds and the rule are re-read and re-parsed from Data on every call, and again
		/// when Message is built.
		/// </summary>
		protected override bool Check(object aValue)
		{
			return ObjectValueOutOfBoundsException.Check(aValue, MinValue, MaxValue, BoundsRule);
		}

		protected override string Message
		{
			get
			{
				return ObjectValueOutOfBoundsException.GetMessage(_object, attribute, MinValue, MaxValue, BoundsRule, false);
			}
		}

		
	}
}

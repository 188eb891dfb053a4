/*
 * Checks a value against optional lower and upper bounds and describes any violation. The static
 * Check(object, ...) does the comparison. The overload taking an object and an attribute code
 * reads the attribute value and throws this exception. Message, like GetMessage, builds the text
 * with each bound shown in the data manager's unit system and worded as strict or inclusive
 * according to BoundsRules.
 */
using System;

namespace Kernel.Data
{
	#region ObjectValueOutOfBoundsException
	/// <summary>
	/// Исключение: значение атрибута объекта выходит за определенные границы
	/// </summary>
	public class ObjectValueOutOfBoundsException : System.ApplicationException
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public ObjectValueOutOfBoundsException(DMObject aObject, string aCode, object aMinValue, object aMaxValue, BoundsRules aBoundsUsage)
			: base()
		{
			this.Object = aObject;
			this.Code = aCode;
			this.MinValue = aMinValue;
			this.MaxValue = aMaxValue;
			this.UseBounds = aBoundsUsage;
		}

		/// <summary>
		/// Объкт
		/// </summary>
		public DMObject Object
		{
			get;
			private set;
		}

		/// <summary>
		/// Код атрибута
		/// </summary>
		public string Code
		{
			get;
			private set;
		}

		/// <summary>
		/// Минимальное значение
		/// </summary>
		public object MinValue
		{
			get;
			private set;
		}

		/// <summary>
		/// Максимальное значение
		/// </summary>
		public object MaxValue
		{
			get;
			private set;
		}

		/// <summary>
		/// Правило использования границ
		/// </summary>
		public BoundsRules UseBounds
		{
			get;
			private set;
		}
		/// <summary>
		/// Сообщение об ошибке
		/// </summary>
		public override string Message
		{
			get {
				Kernel.Description.Attribute a = this.Object.Descriptor.Attributes[this.Code];
				// The text starts with the object and attribute name and appends the lower-bound
				// phrase. The joining word is added only when both bounds exist, then the
				// upper-bound phrase follows. A null bound adds nothing.
				string m = string.Format(Resource.err_fmt2_ObjectValue, this.Object, a.Name) + " " + Resource.cs_ShouldBe;
				string s1 = string.Empty;
				if (this.MinValue != null)
				{
					if (this.UseBounds == BoundsRules.IncludeMin || this.UseBounds == BoundsRules.IncludeBoth)
						s1 = Resource.cs_fmt_MoreOrEqualThan;
					else
						s1 = Resource.cs_fmt_MoreThan;
					// GetValueInUS converts the bound into the current unit system. It returns the
					// bound unchanged when the attribute has no domain or no unit system is set.
					s1 = string.Format(s1, UnitSystem.GetValueInUS(this.Object.DataManager.UnitSystem, a, this.MinValue));
				}
				if (s1 != string.Empty)
					m += " " + s1;
				string s2 = string.Empty;
				if (this.MaxValue != null)
				{
					if (this.UseBounds == BoundsRules.IncludeMax || this.UseBounds == BoundsRules.IncludeBoth)
						s2 = Resource.cs_fmt_LessOrEqualThan;
					else
						s2 = Resource.cs_fmt_LessThan;
					s2 = string.Format(s2, UnitSystem.GetValueInUS(this.Object.DataManager.UnitSystem, a, this.MaxValue));
				}
				if (s2 != string.Empty)
				{
					if (s1 != string.Empty)
						m += " " + Resource.cs_And;
					m += " " + s2;
				}
				return m;
			}
		}
		/// <summary>
		/// Получить сообщение об ошибке
		/// </summary>
		public static string GetMessage(DMObject aObject, Kernel.Description.Attribute aAttribute, object aMinValue, object aMaxValue, BoundsRules aBoundsUsage, bool aAddAttrName)
		{
			// Built the same way as Message, but the prefix names the attribute only when
			// aAddAttrName is true and never names the object.
			string s = aAddAttrName ? string.Format(Resource.cs_ValueShouldBe_fmt, aAttribute.Name) : Resource.cs_ValueShouldBe;
			string s1 = string.Empty;
			if (aMinValue != null)
			{
				if (aBoundsUsage == BoundsRules.IncludeMin || aBoundsUsage == BoundsRules.IncludeBoth)
					s1 = Resource.cs_fmt_MoreOrEqualThan;
				else
					s1 = Resource.cs_fmt_MoreThan;
				s1 = string.Format(s1, UnitSystem.GetValueInUS(aObject.DataManager.UnitSystem, aAttribute, aMinValue));
			}
			if (s1 != string.Empty)
				s += " " + s1;
			string s2 = string.Empty;
			if (aMaxValue != null)
			{
				if (aBoundsUsage == BoundsRules.IncludeMax || aBoundsUsage == BoundsRules.IncludeBoth)
					s2 = Resource.cs_fmt_LessOrEqualThan;
				else
					s2 = Resource.cs_fmt_LessThan;
				s2 = string.Format(s2, UnitSystem.GetValueInUS(aObject.DataManager.UnitSystem, aAttribute, aMaxValue));
			}
			if (s2 != string.Empty)
			{
				if (s1 != string.Empty)
					s += " " + Resource.cs_And;
				s += " " + s2;
			}
			return s;
		}

		/// <summary>
		/// Проверка значения на допустимость границ
		/// </summary>
		public static void Check(DMObject aObject, string aCode, object aMinValue, object aMaxValue, BoundsRules aBoundsUsage)
		{
			if (!Check(aObject.GetValue(aCode, true), aMinValue, aMaxValue, aBoundsUsage))
				throw new ObjectValueOutOfBoundsException(aObject, aCode, aMinValue, aMaxValue, aBoundsUsage);
			
		}
		/// <summary>
		/// Проверка значения на допустимость границ
		/// </summary>
		public static bool Check(object aValue, object aMinValue, object aMaxValue, BoundsRules aBoundsUsage)
		{
			// A null value is never out of bounds here; emptiness is tested separately by
			// ObjectValueIsNullException.Check.
			if (aValue == null)
				return true;
			// CompareTo is called on the bound, so the bound and the value must be mutually
			// comparable types. Example with min 0, max 10 and IncludeMin: value 0 compares equal
			// to min and IncludeMin admits it, so it passes. Value 10 compares equal to max, but
			// IncludeMin does not admit max, so it fails. Value 5 passes both tests.
			return
				(
					aMinValue == null ||
					((aMinValue as IComparable).CompareTo(aValue) < 0 ||
					((aMinValue as IComparable).CompareTo(aValue) == 0 &&
					(aBoundsUsage == BoundsRules.IncludeMin || aBoundsUsage == BoundsRules.IncludeBoth)))
				) &&
				(
					aMaxValue == null ||
					((aMaxValue as IComparable).CompareTo(aValue) > 0 ||
					((aMaxValue as IComparable).CompareTo(aValue) == 0 &&
					(aBoundsUsage == BoundsRules.IncludeMax || aBoundsUsage == BoundsRules.IncludeBoth)))
				);

		}
	}
	#endregion
}

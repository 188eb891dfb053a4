/*
 * A unit system holds one DomainInUS child per domain, giving the measure unit and decimals used
 * to show values of that domain. GetValueInUS converts a value from the domain's BaseMU into the
 * chosen unit and rounds it. GetValueFromUS converts back without rounding. The changing flag lets
 * the object create or copy its own domain children while refusing such changes from outside.
 * ValuesOperator adds or multiplies boxed numbers.
 */
using System;

namespace Kernel.Data
{
	/// <summary>
	/// Система единиц измерения
	/// </summary>
	[RealisationOf("UnitSystem")]
	public class UnitSystem : DMObject
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public UnitSystem(DMObjectList aList): base(aList)
		{
		}

		/// <summary>
		/// Список объектов домен
		/// </summary>
		public DMObjectList Domains
		{
			get
			{
				return Childs(0);
			}
		}

		/// <summary>
		/// Получить объект домена в системе
		/// </summary>
		public DomainInUS GetDomainInUS(long aDomainID)
		{
			// Looks up by position, not by ID: the data manager's index for the domain is used as
			// the index into this system's domain children. This relies on those children being in
			// that order; InternalFillNew creates them by iterating DataManager.Domains.
			return this.Domains[this.DataManager.GetDomainIndex(aDomainID)] as DomainInUS;
		}
		/// <summary>
		/// Получить объект домена в системе
		/// </summary>
		public DomainInUS GetDomainInUS(string aCode)
		{
			return GetDomainInUS(this.DataManager.DataModel.Domains[aCode].ID);
		}
		/// <summary>
		/// Получить значение в US
		/// </summary>
		internal double GetValueInUS(Description.Attribute aAttribute, double aValue)
		{
			DomainInUS d = GetDomainInUS(aAttribute.Domain.ID);
			if (d.MeasureUnit != null)
			{
				// The value is converted through a common base: the domain's BaseMU lifts it with
				// ToBase, and the chosen unit's FromBase brings it down. With a null MeasureUnit
				// the number is left as is, but rounding still applies.
				aValue = d.Domain.BaseMU.ToBase(aValue);
				aValue = d.MeasureUnit.FromBase(aValue);
			}
			// Example: with Decimals 2, a converted 3.14159 is returned as 3.14.
			return Math.Round(aValue, d.Decimals);
		}
		/// <summary>
		/// Получить значение из US
		/// </summary>
		internal double GetValueFromUS(Description.Attribute aAttribute, double aValue)
		{
			// Performs the same positional lookup as GetDomainInUS, inline. Unlike GetValueInUS,
			// the converted result is not rounded.
			DomainInUS d = this.Domains[this.DataManager.GetDomainIndex(aAttribute.Domain.ID)] as DomainInUS;
			if (d.MeasureUnit != null)
			{
				aValue = d.MeasureUnit.ToBase(aValue);
				aValue = d.Domain.BaseMU.FromBase(aValue);
			}
			return aValue;
		}

		/// <summary>
		/// Получить значение в US
		/// </summary>
		public double GetValueInUS(long aDomainID, double aValue)
		{
			DomainInUS d = GetDomainInUS(aDomainID);
			if (d.MeasureUnit != null)
			{
				aValue = d.Domain.BaseMU.ToBase(aValue);
				aValue = d.MeasureUnit.FromBase(aValue);
			}
			return Math.Round(aValue, d.Decimals);
		}

		/// <summary>
		/// Получить значение в US
		/// </summary>
		public static object GetValueInUS(UnitSystem aSystem, long aDomainID, object aValue)
		{
			// A null system or value is passed through unchanged. Otherwise the unboxing cast
			// needs a boxed double exactly, since it does not convert other numeric types.
			if (aSystem == null || aValue == null)
				return aValue;
			return aSystem.GetValueInUS(aDomainID, (double)aValue);
		}
		/// <summary>
		/// Получить значение в US
		/// </summary>
		public static object GetValueInUS(UnitSystem aSystem, Description.Attribute aAttr, object aValue)
		{
			if (aAttr == null)
				throw new ArgumentNullException("aAttr");
			if (aAttr.Domain == null)
				return aValue;
			return GetValueInUS(aSystem, aAttr.Domain.ID, aValue);
		}

		/// <summary>
		/// Получить значение из US
		/// </summary>
		public double GetValueFromUS(long aDomainID, double aValue)
		{
			DomainInUS d = GetDomainInUS(aDomainID);
			if (d.MeasureUnit != null)
			{
				aValue = d.MeasureUnit.ToBase(aValue);
				aValue = d.Domain.BaseMU.FromBase(aValue);
			}
			return aValue;
		}
		/// <summary>
		/// True only while this object fills or copies its own domain children. While it is false,
		/// the hooks below refuse to add or delete domain entries.
		/// </summary>
		bool changing = false;

		/// <summary>
		/// Инициализация объекта
		/// </summary>
		protected override void InternalFillNew()
		{
			// The flag is set before Domains.New() so InternalChildCreating allows the new
			// children. It is reset in finally so an exception cannot leave the flag set. Each
			// domain starts in its base unit.
			changing = true;
			try
			{
				foreach (Domain d in this.DataManager.Domains)
				{
					DomainInUS du = Domains.New() as DomainInUS;
					du.Domain = d;
					du.MeasureUnit = d.BaseMU;
				}
			}
			finally
			{
				changing = false;
			}
		}
		/// <summary>
		/// Creating child
		/// </summary>
		protected override void InternalChildCreating(DMObjectList aList)
		{
			if (!changing && aList.Descriptor.Code.Equals("DUS_System"))
				throw new ObjectListCustomException(aList, Resource.UnitSystemDomains);
		}

		/// <summary>
		/// Deleting child
		/// </summary>
		protected override void InternalChildDeleting(DMObject aObject)
		{
			// Outside of filling and copying, DomainInUS children cannot be removed, mirroring the
			// creation guard above.
			if ((aObject is DomainInUS) && !changing)
				throw new ObjectDeleteException(aObject, Resource.UnitSystemDomains);
		}
		/// <summary>
		/// Копирование свойств в объект
		/// </summary>
		public override void CopyTo(DMObject aObject, bool aCopyChilds)
		{
			(aObject as UnitSystem).changing = true;
			// The flag is raised on the target, whose own creating and deleting hooks read it
			// while base.CopyTo runs.
			try
			{
				base.CopyTo(aObject, aCopyChilds);
			}
			finally
			{
				(aObject as UnitSystem).changing = false;
			}
		}
		/// <summary>
		/// Копирование объекта завершено
		/// </summary>
		protected override void CopyComplite(DMObject aSource)
		{
			// The format yields a pattern such as "Metric {0}" for a source named Metric. That
			// pattern is passed to Calculator.GetUniqueName together with this list and the Name
			// column.
			this.SetValue("Name", Calculator.GetUniqueName(string.Format("{0} {{0}}", aSource.GetAsString("Name")), this.List, "Name"));
		}
	}
	/// <summary>
	/// Арифметические операции над значениями
	/// </summary>
	public static class ValuesOperator
	{
		/// <summary>
		/// Арифметическое сложение
		/// </summary>
		public static object Sum(object Value1, object Value2)
		{
			// A null operand yields the other operand, so null acts as zero; two nulls give null.
			if (Value1==null) return Value2;
			if (Value2==null) return Value1;

			// The type comes from Value1 alone and Value2 is cast to it, so both must box the same
			// type. Small integer types add as int: bytes 200 and 100 return the int 300, not a
			// byte.
			Type type=Value1.GetType();
			switch(Type.GetTypeCode(type))
			{
				case TypeCode.SByte:
				{
					return (sbyte)Value1+(sbyte)Value2;
				}
				case TypeCode.Byte:
				{
					return (byte)Value1+(byte)Value2;
				}
				case TypeCode.Int16:
				{
					return (short)Value1+(short)Value2;
				}
				case TypeCode.UInt16:
				{
					return (ushort)Value1+(ushort)Value2;
				}
				case TypeCode.Int32:
				{
					return (int)Value1+(int)Value2;
				}
				case TypeCode.UInt32:
				{
					return (uint)Value1+(uint)Value2;
				}
				case TypeCode.Int64:
				{
					return (long)Value1+(long)Value2;
				}
				case TypeCode.UInt64:
				{
					return (ulong)Value1+(ulong)Value2;
				}
				case TypeCode.Single:
				{
					return (float)Value1+(float)Value2;
				}
				case TypeCode.Double:
				{
					return (double)Value1+(double)Value2;
				}
				case TypeCode.Decimal:
				{
					return (decimal)Value1+(decimal)Value2;
				}
                default:
				{
                    // Besides the numeric type codes, only TimeSpan is summed; any other type
                    // returns null.
                    if (type.Equals(typeof(TimeSpan)))
                        return (TimeSpan)Value1 + (TimeSpan)Value2;
					return null;
				}
			}
		}

		/// <summary>
		/// Арифметическое перемножение
		/// </summary>
		public static object Mul(object Value1, object Value2)
		{
            // A null operand returns the other operand unchanged, so null acts as 1 here. TimeSpan
            // is not handled and gives null.
            if (Value1 == null) return Value2;
            if (Value2 == null) return Value1;

            Type type=Value1.GetType();
            switch(Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                {
                    return (sbyte)Value1*(sbyte)Value2;
                }
                case TypeCode.Byte:
                {
                    return (byte)Value1*(byte)Value2;
                }
                case TypeCode.Int16:
                {
                    return (short)Value1*(short)Value2;
                }
                case TypeCode.UInt16:
                {
                    return (ushort)Value1*(ushort)Value2;
                }
                case TypeCode.Int32:
                {
                    return (int)Value1*(int)Value2;
                }
                case TypeCode.UInt32:
                {
                    return (uint)Value1*(uint)Value2;
				}
                case TypeCode.Int64:
				{
                    return (long)Value1*(long)Value2;
                }
                case TypeCode.UInt64:
                {
                    return (ulong)Value1*(ulong)Value2;
                }
                case TypeCode.Single:
                {
                    return (float)Value1*(float)Value2;
                }
                case TypeCode.Double:
                {
                    return (double)Value1*(double)Value2;
                }
                case TypeCode.Decimal:
                {
                    return (decimal)Value1*(decimal)Value2;
                }
                default:
                {
                    return null;
                }
            }
		}
	}
}

using System;
using System.ComponentModel;
using Kernel.Description;

namespace Kernel.Data
{
	/// <summary>
	/// PropertyDescriptor для атрибута объекта
	/// </summary>
	internal class PSPropertyDescriptor: PropertyDescriptor
	{
		private Kernel.Description.Attribute fDescriptor;
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="descriptor">Описатель</param>
		internal PSPropertyDescriptor(Kernel.Description.Attribute aDescriptor): base(aDescriptor.Code, null)
		{
			this.fDescriptor = aDescriptor;
		}

		/// <summary>
		/// Тип владельца
		/// </summary>
		public override Type ComponentType
		{
			get
			{
				return fDescriptor.Entity.RealisationType;
			}
		}

		/// <summary>
		/// Только чтение
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return fDescriptor.Calculated;
			}
		}

		/// <summary>
		/// Тип значения
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				if (fDescriptor.ValueList.Length != 0)
					return typeof(ValueLabelPair);
				if (fDescriptor.ValueType.IsSubclassOf(typeof(BinaryData)))
					return fDescriptor.ValueType.GetProperty("ValueType").GetGetMethod().Invoke(null, null) as Type;
				else
					return fDescriptor.ValueType;
			}
		}

		/// <summary>
		/// Сброс возможен?
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// Получить значение
		/// </summary>
		public override object GetValue(object component)
		{
			if (component == null)
				return null;
			object o = (component as DMObject).GetValue(this.fDescriptor.Code);
			if(fDescriptor.ValueList.Length != 0 && o != null)
				o = ValueLabelPair.GetPair(fDescriptor.ValueList, o);
			if (o is BinaryData)
				o = (o as BinaryData).Value;
			return o;
		}

		/// <summary>
		/// Сброс
		/// </summary>
		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Установить значение
		/// </summary>
		public override void SetValue(object component, object value)
		{
			if (value is ValueLabelPair)
				(component as DMObject).SetValue(this.fDescriptor.Code, ((ValueLabelPair)value).Value);
			else if (fDescriptor.ValueType.IsSubclassOf(typeof(BinaryData)))
				((component as DMObject).GetValue(fDescriptor, true) as BinaryData).Value = value;
			else
				(component as DMObject).SetValue(this.fDescriptor.Code, value);
		}

		/// <summary>
		/// Сохранять значение в XML?
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
	/// <summary>
	/// PropertyDescriptor для атрибута объекта
	/// </summary>
	internal  class PSLinkPropertyDescriptor: PropertyDescriptor
	{
		protected RelationShip fDescriptor;
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="descriptor">Описатель</param>
		internal  PSLinkPropertyDescriptor(RelationShip aDescriptor): base(aDescriptor.Code, null)
		{
			this.fDescriptor = aDescriptor;
		}

		/// <summary>
		/// Тип владельца
		/// </summary>
		public override Type ComponentType
		{
			get
			{
				return fDescriptor.Entity_2.RealisationType;
			}
		}

		/// <summary>
		/// Только чтение
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return fDescriptor.DataType == Kernel.Description.eDataType.Calculated;
			}
		}

		/// <summary>
		/// Тип значения
		/// </summary>
		public override Type PropertyType
		{
			get
			{
					return fDescriptor.Entity_1.RealisationType;
			}
		}

		/// <summary>
		/// Сброс возможен?
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// Получить значение
		/// </summary>
		public override object GetValue(object component)
		{
			if (component == null)
				return null;
			return (component as DMObject).GetLink(this.fDescriptor.Code).Object;
		}

		/// <summary>
		/// Сброс
		/// </summary>
		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Установить значение
		/// </summary>
		public override void SetValue(object component, object value)
		{
			(component as DMObject).GetLink(this.fDescriptor.Code).Object = value as DMObject;
		}

		/// <summary>
		/// Сохранять значение в XML?
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
	/// <summary>
	/// PropertyDescriptor для атрибута объекта
	/// </summary>
	internal class PSChildsPropertyDescriptor: PSLinkPropertyDescriptor
	{
		private DMObject obj;
	
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="descriptor">Описатель</param>
		internal PSChildsPropertyDescriptor(RelationShip aDescriptor, DMObject aObject): base(aDescriptor)
		{
			obj = aObject;
		}
		
		/// <summary>
		/// Тип владельца
		/// </summary>
		public override Type ComponentType
		{
			get
			{
				return fDescriptor.Entity_1.RealisationType;
			}
		}

		/// <summary>
		/// Только чтение
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Тип значения
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				return fDescriptor.Entity_2.RealisationType;
			}
		}

		/// <summary>
		/// Сброс возможен?
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// Получить значение
		/// </summary>
		public override object GetValue(object component)
		{
			return (component as DMObject).Childs(fDescriptor.Code);
		}

		/// <summary>
		/// Сброс
		/// </summary>
		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Установить значение
		/// </summary>
		public override void SetValue(object component, object value)
		{
		}

		/// <summary>
		/// Сохранять значение в XML?
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}

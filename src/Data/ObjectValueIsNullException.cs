namespace Kernel.Data
{
	#region ObjectValueIsNullException
	/// <summary>
	/// Исключение: значение не может принимать Null
	/// </summary>
	public class ObjectValueIsNullException : ObjectCustomException
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public ObjectValueIsNullException(DMObject aObject, string aCode) : base(aObject)
		{
			this.Code = aCode;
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
		/// Сообщение об ошибке
		/// </summary>
		public override string Message
		{
			get
			{
				return GetMessage(this.Object, this.Code);
			}
		}

		/// <summary>
		/// Проверка атрибута на Null
		/// </summary>
		public static void Check(DMObject aObject, string aAttribute)
		{
			if (!HasValue(aObject, aAttribute))
				throw new ObjectValueIsNullException(aObject, aAttribute);
		}
		/// <summary>
		/// Проверка атрибута на Null
		/// </summary>
		public static void Check(DMObject aObject, Kernel.Description.Attribute aAttribute)
		{
			if (!HasValue(aObject, aAttribute))
				throw new ObjectValueIsNullException(aObject, aAttribute.Code);
		}
		/// <summary>
		/// Проверка атрибута на Null
		/// </summary>
		public static bool HasValue(DMObject aObject, string aAttrbute)
		{
			Kernel.Description.Attribute a = aObject.Descriptor.Attributes[aAttrbute];
			return HasValue(aObject, a);
		}
		/// <summary>
		/// Проверка атрибута на Null
		/// </summary>
		public static bool HasValue(DMObject aObject, Kernel.Description.Attribute aAttrbute)
		{
			object v = aObject.GetValue(aAttrbute, true);
			return v != null && (!(v is string) || (v as string) != string.Empty);
		}
		/// <summary>
		/// Получить сообщение об ошибке
		/// </summary>
		public static string GetMessage(DMObject aObject, string aAttribute)
		{
			return GetMessage(aObject, aObject.Descriptor.Attributes[aAttribute]);
		}
		/// <summary>
		/// Получить сообщение об ошибке
		/// </summary>
		public static string GetMessage(DMObject aObject, Kernel.Description.Attribute aAttribute)
		{
			string obj = aObject.ToString();
			if (obj == string.Empty)
				obj = aObject.Descriptor.Name;
			return string.Format(Resource.err_fmt2_NullObjectValue, obj, aAttribute.Name);
		}
	
		/// <summary>
		/// Получить сообщение об ошибке
		/// </summary>
		public static string GetMessage()
		{
			return Resource.err_ValueCantBeNull;
		}


	}
	#endregion
}

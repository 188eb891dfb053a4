using System;
using System.ComponentModel;
using System.Xml;
using Kernel.Description;
using Kernel.Data;

namespace Kernel.Description
{
	/// <summary>
	/// A structure to specify a mapping between value and label.
	/// </summary>
	public struct ValueLabelPair: IComparable
	{
		/// <summary>
		/// Value
		/// </summary>
		public byte Value;

		/// <summary>
		/// Label
		/// </summary>
		public string Label;

		/// <summary>
		/// Конструктор
		/// </summary>
		public ValueLabelPair(byte aValue, string aLabel)
		{
			Value = aValue;
			Label = aLabel;
		}

		public override string ToString()
		{
			return Label;
		}

		/// <summary>
		/// Возвращает <see cref="ValueLabelPair"/> по значению <see cref="ValueLabelPair"/>.Value.
		/// </summary>
		/// <param name="Values">Коллекция <see cref="ValueLabelPair"/>.</param>
		/// <param name="aValue">Значение <see cref="ValueLabelPair"/>.Value.</param>
		/// <returns>Значение <see cref="ValueLabelPair"/>. Если такое не представлено в коллекции, то исключительная ситуация.</returns>
		public static ValueLabelPair GetPair(ValueLabelPair[] Values, byte aValue)
		{
			foreach (ValueLabelPair lValue in Values)
				if (lValue.Value == aValue)
					return lValue;
			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Возвращает <see cref="ValueLabelPair"/> по <see cref="ValueLabelPair"/>.Value.
		/// </summary>
		/// <param name="Values">Коллекция <see cref="ValueLabelPair"/>.</param>
		/// <param name="aValue">Значение <see cref="ValueLabelPair"/>.Value.</param>
		/// <returns>Значение <see cref="ValueLabelPair"/>. Если такое не представлено в коллекции, то исключительная ситуация.</returns>
		public static ValueLabelPair GetPair(ValueLabelPair[] Values, object aValue)
		{
			return GetPair(Values, Convert.ToByte(aValue));
		}

		public override bool Equals(object obj)
		{
			//проверка валидности
			if ((obj == null) || (!(obj is ValueLabelPair)))
				return false;
			//deep equality check

			return ((this.Value == ((ValueLabelPair)obj).Value) &&
					(this.Label == ((ValueLabelPair)obj).Label));
		}

		public static bool operator ==(ValueLabelPair a, ValueLabelPair b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
				return true;
			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
				return false;

			// Deep Equality check
			return (a.Value == b.Value) && (a.Label == b.Label);
		}

		public static bool operator !=(ValueLabelPair a, ValueLabelPair b)
		{
			// If both are null, or both are same instance, return false.
			if (System.Object.ReferenceEquals(a, b))
				return false;
			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
				return true;

			// Deep Equality check
			return (a.Value != b.Value) || (a.Label != b.Label);
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			//do a string compare
			return this.Label.CompareTo(((ValueLabelPair)obj).Label);
		}

		#endregion
	}

	/// <summary>
	/// Класс атрибута объекта данных. Атрибут может быть сложного типа (например System.Windows.Point)
	/// </summary>
	public class Attribute: CustomDescription
	{
		private DescriptionsList<Check> checks = new DescriptionsList<Check>();
		bool fCalculated;
		bool fMandatory;
		string fColumn;
		Domain fDomain;
		Type fValueType;
		object fDefaultValue;
		/// <summary>Метки списка значений на языке по умолчанию</summary>
		string[] fDefaultLabels;

		System.Reflection.MethodInfo fMethodInfo;

		bool? isBinary;

		/// <summary>
		/// Конструктор
		/// </summary>
		public Attribute(CustomDescription aOwner) : base(aOwner) { }

		private System.Reflection.MethodInfo GetRealizationMethod()
		{
			if (!Calculated)
				return null;
			if (fMethodInfo == null)
				fMethodInfo = Entity.RealisationType.GetMethod("Get" + Code);
			return fMethodInfo;
		}

		/// <summary>
		/// Метод чтения содержимого объекта из xml-элемента
		/// </summary>
		/// <param name="aNode">xml-элемент</param>
		/// <param name="aDefault">если true, то объект является элементом описания по умолчанию</param>
		protected override void ReadData(XmlElement aNode, bool aDefault)
		{
			base.ReadData(aNode, false);
			fColumn = aNode.GetAttribute("Column");
			if (aNode.GetAttribute("Mandatory") != string.Empty)
				fMandatory = Boolean.Parse(aNode.GetAttribute("Mandatory"));
			if (aNode.GetAttribute("PartOfKey") != string.Empty)
				PartOfKey = Boolean.Parse(aNode.GetAttribute("PartOfKey"));
			if (aNode.GetAttribute("Calculated") != string.Empty)
				fCalculated = Boolean.Parse(aNode.GetAttribute("Calculated"));
			string lValue = aNode.GetAttribute("Domain");
			if (lValue != "")
				fDomain = Entity.DataModel.Domains[lValue];
			if (!Calculated)
			{
				vlIndex = this.Entity.DSCount;
				this.Entity.DSCount++;
			}
			Index = this.Entity.Attributes.Count;
			lValue = aNode.GetAttribute("ValueType");
			if (lValue != "")
			{
				fValueType = typeof(Int64).Assembly.GetType("System." + lValue);
				if (fValueType == null)
					fValueType = GetType().Assembly.GetType("Kernel." + lValue);
			}
			XmlNodeList lNodeList = aNode.SelectNodes("Value");
			ValueList = new ValueLabelPair[lNodeList.Count];
			fDefaultLabels = new string[lNodeList.Count];
			for (int j = 0; j < lNodeList.Count; j++)
			{
				fDefaultLabels[j] = ((XmlElement)lNodeList[j]).GetAttribute("Label");
				string lValue1 = ((XmlElement)lNodeList[j]).GetAttribute("Label" + GetLanguageExt());
				if (lValue1 == String.Empty)
					lValue1 = ((XmlElement)lNodeList[j]).GetAttribute("Label");
				ValueList[j] = new ValueLabelPair(Convert.ToByte(((XmlElement)lNodeList[j]).GetAttribute("Value")), lValue1);
			}
			fDefaultValue = aNode.GetAttribute("DefaultValue");
			ReadSection<Check>(aNode, aDefault, "Check", Checks, typeof(Check));
		}

		protected override void WriteData(XmlElement aNode)
		{
			base.WriteData(aNode);
			if (Default)
				return;
			aNode.SetAttribute("Column", fColumn);
			aNode.SetAttribute("Mandatory", fMandatory.ToString());
			aNode.SetAttribute("PartOfKey", PartOfKey.ToString());
			aNode.SetAttribute("Calculated", fCalculated.ToString());
			aNode.SetAttribute("Domain", fDomain != null ? fDomain.Code : "");
			if (fValueType != null)
				aNode.SetAttribute("ValueType", fValueType.Name);
			if (ValueList != null && ValueList.Length > 0)
				for (int j = 0; j < ValueList.Length; j++)
				{
					XmlElement lElement = aNode.OwnerDocument.CreateElement("Value");
					lElement.SetAttribute("Value", ValueList[j].Value.ToString());
					lElement.SetAttribute("Label", fDefaultLabels[j]);
					if (fDefaultLabels[j] != ValueList[j].Label)
						lElement.SetAttribute("Label" + GetLanguageExt(), ValueList[j].Label);
					aNode.AppendChild(lElement);
				}
			if (fDefaultValue != null)
				aNode.SetAttribute("DefaultValue", fDefaultValue.ToString());
			WriteSection<Check>(aNode, "Check", Checks);
		}

		[Browsable(false)]
		public Entity Entity
		{
			get
			{
				return (Entity)fOwner;
			}
		}

		public bool Calculated
		{
			get
			{
				return fCalculated;
			}
			set
			{
				fCalculated = value;
			}
		}

		public bool Mandatoty
		{
			get
			{
				return fMandatory;
			}
			set
			{
				fMandatory = value;
			}
		}

		public string Column
		{
			get
			{
				return fColumn;
			}
			set
			{
				fColumn = value;
			}
		}

		[TypeConverter(typeof(Kernel.Design.DomainTypeConverter))]
		public Domain Domain
		{
			get { return fDomain; }
			set { fDomain = value; }
		}

		public Type ValueType
		{
			get { return fValueType; }
			set { fValueType = value; }
		}

		public object DefaultValue
		{
			get
			{
				return fDefaultValue;
			}
		}

		public ValueLabelPair[] ValueList
		{
			get;
			internal set;
		}

		public int dsIndex
		{
			get;
			internal set;
		}

		public int vlIndex
		{
			get;
			internal set;
		}

		public int Index
		{
			get;
			internal set;
		}

		public bool IsBinaryData
		{
			get
			{
				if (!isBinary.HasValue)
					isBinary = ValueType != null && (ValueType.Equals(typeof(BinaryData)) || ValueType.IsSubclassOf(typeof(BinaryData)));
				return isBinary.Value;
			}
		}

		public System.Reflection.MethodInfo RealizationMethod
		{
			get
			{
				return GetRealizationMethod();
			}
		}

		public Kernel.Data.MeasureUnit GetMeasureUnit(DataManager aDataManager)
		{
			if (Domain == null || aDataManager.DataSource == null || !aDataManager.DataSource.Connected)
				return null;

			if (aDataManager.UnitSystem != null)
				return (aDataManager.UnitSystem.Domains[aDataManager.GetDomainIndex(Domain.ID)] as Kernel.Data.DomainInUS).MeasureUnit;
			else
				return (aDataManager.Domains[aDataManager.GetDomainIndex(Domain.ID)] as Kernel.Data.Domain).BaseMU;
		}

		public string GetNameWithMU(DataManager aDataManager)
		{
			return GetNameWithMU(aDataManager, Name);
		}

		public string GetNameWithMU(DataManager aDataManager, string aName)
		{
			MeasureUnit lMU = GetMeasureUnit(aDataManager);
			if (lMU == null)
				return aName;
			else
				return aName + " (" + lMU.Abbreviaty + ")";
		}

		/// <summary>
		/// Список бизнес правил присоединенных к атрибуту
		/// </summary>
		[Browsable(false)]
		public DescriptionsList<AttachedBusinessRule> AttachedBusinessRules
		{
			get { return attachedBusinessRules; }
		}

		/// <summary>
		/// Список проверок, применяемых к атрибуту.
		/// </summary>
		[Browsable(false)]
		public DescriptionsList<Check> Checks
		{
			get { return checks; }
		}

		public bool PartOfKey { get; set; }

		private Boolean isDFCalculated;

		private Object DFValue;

		/// <summary>
		/// Возвращает значение которое будет подставлено по умолчанию для атрибута.
		/// </summary>
		/// <remarks>
		/// Выбор дефолтового значения уже перенесен на уровень Описания, почему такой смысл? - дефолтовое значение выбирается простым, прозрачным для всех
		/// способом (чтение из БД) и не переопределекться со временем (есть подозрение, что со времнем!!!!)
		/// Свойство GetDefaultValue отображение необязательных атрибутов определяется на уровне прогаммы - если не выделять дефолтовые значения, то для
		/// каждого записанного объекта нужно производить специальный поиск для вычисления его необязательных атрибутов к показу. 
		/// Приведет к близказывом рости потребления серверного времени.  Это в отношении к дальнейшим обсуждениям прокрутки лент объектов с серверного времени.
		/// Office всегда выделяет значения по умолчанию из справочника, и их никогда не меняет и идет только вперед, мы еще туда не идем, мы захлебнемся в тормозах.
		/// замечание – атрибуты, переопределяемые у родителей или по совокупности информации в иерархии, видимо не имеет смысла выносить в описания и их выделять.
		/// </remarks>
		public object GetDefaultValue()
		{
			if (!isDFCalculated || DFValue is DateTime)
			{
				if (Mandatoty)
				{
					switch (System.Type.GetTypeCode(ValueType))
					{
						case TypeCode.Byte:
						case TypeCode.Int16:
						case TypeCode.Int32:
						case TypeCode.Int64: DFValue = Convert.ChangeType(0, System.Type.GetTypeCode(ValueType)); break;
						case TypeCode.Double: DFValue = (Double)0; break;
						case TypeCode.String: DFValue = String.Empty; break;
						case TypeCode.Boolean: DFValue = false; break;
						case TypeCode.DateTime: DFValue = DateTime.Now; break;
					}
					if (typeof(System.TimeSpan).Equals(ValueType))
						DFValue = System.TimeSpan.FromSeconds(0);
				}
				this.isDFCalculated = true;
			}
			return DFValue;
		}
	}
}

/*
 * Defines the concrete model descriptions: business rules, rules attached to other descriptions,
 * checks, and the DataModel root, which owns lists of business rules, domains, entities and
 * relationships. Each kind extends the base XML reading and writing with its own attributes. Each
 * override calls the base first, so code, name and comment are handled the same way everywhere.
 * DataModel.ReadFromFile loads a default description from the application directory and then the
 * given file into the same lists. Items from the first load are flagged Default, so WriteFile
 * saves only the second set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Kernel.Data;
using System.Windows;

namespace Kernel.Description
{
	/// <summary>
	/// Класс бизнес правила
	/// </summary>
	public class BusinessRule: CustomDescription
	{
		private BusinessRuleType type;

		/// <summary>
		/// Конструктор
		/// </summary>
		public BusinessRule(CustomDescription aOwner): base(aOwner) { }

		/// <summary>
		/// Метод чтения содержимого объекта из xml-элемента
		/// </summary>
		/// <param name="aNode">xml-элемент</param>
		/// <param name="aDefault">если true, то объект является элементом описания по умолчанию</param>
		protected override void ReadData(XmlElement aNode, bool aDefault)
		{
			base.ReadData(aNode, aDefault);
			// Enum.Parse throws when the BRType attribute is missing or names no BusinessRuleType
			// member, so every stored rule must carry it.
			type = (BusinessRuleType)Enum.Parse(typeof(BusinessRuleType), aNode.GetAttribute("BRType"));
		}

		protected override void WriteData(XmlElement aNode)
		{
			base.WriteData(aNode);
			// The base already wrote nothing for a default rule; this check keeps BRType off it
			// too.
			if (Default)
				return;
			aNode.SetAttribute("BRType", type.ToString());
		}

		public BusinessRuleType Type
		{
			get { return type; }
			set { type = value; }
		}

		public CustomBusinessRule GetRealisation()
		{
			// Instantiates the type chosen by RealisationType, which needs a public parameterless
			// constructor; a type not deriving from CustomBusinessRule yields null through the as
			// cast.
			return Activator.CreateInstance(RealisationType) as CustomBusinessRule;
		}
	}

	/// <summary>
	/// Класс присоединенного к атрибуту бизнес-правила.
	/// </summary>
	public class AttachedBusinessRule: CustomDescription
	{
		private BusinessRule businessRule;
		private CheckOnType checkOn;

		public AttachedBusinessRule(CustomDescription aOwner) : base(aOwner) { }

		/// <summary>
		/// Опции присоединения бизнес-правила
		/// </summary>
		public CheckOnType CheckOn
		{
			get
			{
				return checkOn;
			}
			set
			{
				checkOn = value;
			}
		}

		/// <summary>
		/// Бизнес-правило
		/// </summary>
		public BusinessRule BusinessRule
		{
			get
			{
				return businessRule;
			}
		}

		/// <summary>
		/// Проверяет, включены ли указанные опции проверки.
		/// </summary>
		public bool IsCheckOn(CheckOnType aCheckType)
		{
			// True only when every bit of aCheckType is set: with CheckOn holding A and B, asking
			// for A gives true and asking for A with C gives false; a zero argument always gives
			// true.
			return (CheckOn & aCheckType) == aCheckType;
		}

		protected override void ReadData(XmlElement aNode, bool aDefault)
		{
			base.ReadData(aNode, aDefault);
			// The attached rule's code names a business rule in the model reached through the
			// owner chain, so that rule must already be in DataModel.BusinessRules when this
			// element is read.
			businessRule = this.DataModel.BusinessRules[this.Code];
			// Parsing is case-sensitive, since ignoreCase is false.
			checkOn = (CheckOnType)Enum.Parse(typeof(CheckOnType), aNode.GetAttribute("CheckOn"), false);
		}

		protected override void WriteData(XmlElement aNode)
		{
			base.WriteData(aNode);
			if (Default)
				return;
			aNode.SetAttribute("CheckOn", checkOn.ToString());
		}
	}

	/// <summary>
	/// Класс проверки.
	/// </summary>
	public class Check : CustomDescription
	{
		private CheckTypes checkType;

		[Editor(typeof(Kernel.Design.GenericDictionaryEditor<string, string>), typeof(System.Drawing.Design.UITypeEditor))]
		[Kernel.Design.GenericDictionaryEditor(Title = "Check Additional Parameters", KeyConverterType = typeof(Kernel.Design.XMLElementNameConverter))]
		public Dictionary<string, string> Data
		{
			get;
			set;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public Check(CustomDescription aOwner) : base(aOwner)
		{
			Data = new Dictionary<string, string>();
		}

		protected override void ReadData(XmlElement aNode, bool aDefault)
		{
			base.ReadData(aNode, aDefault);
			for (int i = 0; i < aNode.Attributes.Count; i++)
			{
				string lName = aNode.Attributes.Item(i).Name;
				// Every attribute except exactly Code, Name and Comment is kept: CheckType sets
				// the check kind and the rest go into Data, so a suffixed name attribute such as
				// Name.Ru also lands there.
				if (!lName.Equals("Code") && !lName.Equals("Name") && !lName.Equals("Comment"))
				{
					if (lName.Equals("CheckType"))
						checkType = (CheckTypes)Enum.Parse(typeof(CheckTypes), aNode.GetAttribute("CheckType"));
					else
						Data.Add(aNode.Attributes.Item(i).Name, aNode.Attributes.Item(i).Value);
				}
			}
		}

		protected override void WriteData(XmlElement aNode)
		{
			base.WriteData(aNode);
			if (Default)
				return;
			aNode.SetAttribute("CheckType", checkType.ToString());
			// Data entries are written back as attributes, so extra parameters read in ReadData
			// round-trip unchanged.
			foreach (string key in Data.Keys)
				aNode.SetAttribute(key, Data[key]);
		}

		public CheckTypes CheckType
		{
			get
			{
				return checkType;
			}
			set
			{
				checkType = value;
			}
		}
	}
	/// <summary>
	/// Класс, описывающий модель данных.
	/// </summary>
	public class DataModel: CustomDescription
	{
		private DescriptionsList<Entity> fEntities = new DescriptionsList<Entity>();
		private DescriptionsList<RelationShip> fRelationShips = new DescriptionsList<RelationShip>();
		private DescriptionsList<Domain> fDomains = new DescriptionsList<Domain>();
		private DescriptionsList<BusinessRule> businessRules = new DescriptionsList<BusinessRule>();

		/// <summary>
		/// Конструктор
		/// </summary>
		public DataModel() : base(null) { }

		/// <summary>
		/// Версия встроенного описания данных
		/// </summary>
		[TypeConverter(typeof(Kernel.Design.VersionStringConverter))]
		public Version DataSourceVersion { get; set; }

		private void Clear()
		{
			fEntities.Clear();
			fRelationShips.Clear();
			fDomains.Clear();
			businessRules.Clear();
		}

		public void ReadFile(string aFileName, bool aDefault)

		{
			XmlDocument lDocument = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			lDocument.XmlResolver = null;
			lDocument.Load(aFileName);
			// Only a root element named DataModel is read.
			XmlNode lNode = lDocument.SelectSingleNode("DataModel");
			ReadData(lNode as XmlElement, aDefault);
		}

		/// <summary>
		/// Признак описания по умолчанию.
		/// </summary>
		public bool Default
		{
			// Hides the base property to add a setter for the default flag.
			get { return base.Default; }
			set { fDefault = value; }
		}

		public void WriteFile(string aFileName)
		{
			XmlDocument lDocument = new XmlDocument();
			XmlElement lElement = lDocument.CreateElement("DataModel");
			lDocument.AppendChild(lElement);
			WriteData(lElement);
			lDocument.Save(aFileName);
		}

		protected override void ReadData(XmlElement aNode, bool aDefault)
		{
			base.ReadData(aNode, aDefault);
			Prefix = aNode.GetAttribute("Prefix");
			if (aNode.GetAttribute("DataSourceVersion") != null && aNode.GetAttribute("DataSourceVersion").Length > 0)
				this.DataSourceVersion = new Version(aNode.GetAttribute("DataSourceVersion"));
			else
				this.DataSourceVersion = new Version(0, 0, 0, 0);
			// Business rules are read first because attached rules inside domains, entities and
			// relationships look them up by code in their ReadData.
			ReadSection<BusinessRule>(aNode.SelectSingleNode("BusinessRules") as XmlElement, aDefault, "", this.BusinessRules, typeof(BusinessRule));
			ReadSection<Domain>(aNode.SelectSingleNode("Domains") as XmlElement, aDefault, "", this.Domains, typeof(Domain));
			ReadSection<Entity>(aNode.SelectSingleNode("Entities") as XmlElement, aDefault, "", this.Entities, typeof(Entity));
			ReadSection<RelationShip>(aNode.SelectSingleNode("RelationShips") as XmlElement, aDefault, "", this.RelationShips, typeof(RelationShip));
		}

		protected override void WriteData(XmlElement aNode)
		{
			base.WriteData(aNode);
			aNode.SetAttribute("Prefix", Prefix);
			aNode.SetAttribute("DataSourceVersion", DataSourceVersion.ToString());
			// Sections are written in a different order than they are read, which is harmless
			// since reading selects each section by name.
			XmlElement lElement = aNode.OwnerDocument.CreateElement("Domains");
			aNode.AppendChild(lElement);
			WriteSection<Domain>(lElement, "Domain", Domains);
			lElement = aNode.OwnerDocument.CreateElement("Entities");
			aNode.AppendChild(lElement);
			WriteSection<Entity>(lElement, "Entity", Entities);
			lElement = aNode.OwnerDocument.CreateElement("RelationShips");
			aNode.AppendChild(lElement);
			WriteSection<RelationShip>(lElement, "RelationShip", RelationShips);
			lElement = aNode.OwnerDocument.CreateElement("BusinessRules");
			aNode.AppendChild(lElement);
			WriteSection<BusinessRule>(lElement, "BusinessRule", BusinessRules);
		}

		/// <summary>
		/// Префикс имен объектов, т.е. идентификатор приложения и его однозначность в интраструктуре организации обеспечивает разработчик
		/// </summary>
		public string Prefix
		{
			get;
			set;
		}

		[Browsable(false)]
		public DescriptionsList<Entity> Entities
		{
			get { return fEntities; }
		}

		[Browsable(false)]
		public DescriptionsList<RelationShip> RelationShips
		{
			get { return fRelationShips; }
		}

		[Browsable(false)]
		public DescriptionsList<Domain> Domains
		{
			get { return fDomains; }
		}

		[Browsable(false)]
		public DescriptionsList<BusinessRule> BusinessRules
		{
			get { return businessRules; }
		}


		/// <summary>
		/// Читает описание данных из файла
		/// </summary>
		/// <param name="aFileName">имя файла</param>
		public void ReadFromFile(string aFileName)
		{
			// The lists are emptied first so that repeated loads do not pile up items.
			Clear();
			// загрузить описание по умолчанию
			ReadFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultDescription.xml"), true);
			// The user file is read with aDefault false into the same lists after the defaults, so
			// its items are the ones WriteData saves.
			ReadFile(aFileName, false);
		}
	}
}

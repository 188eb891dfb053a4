/*
 * Describes one entity of the data model. Its table name, filter condition, sorting and attribute
 * list are read from and written to an XML element, while its incoming and outgoing relationship
 * lists are filled by RelationShip.ReadData as each relationship is read. From these lists the
 * entity builds a cached property descriptor collection and answers key and relationship lookups.
 * NewInstance creates objects of the realisation type through a constructor call that is emitted
 * and compiled once per entity, then reused. Relationships should be loaded before
 * PropertyCollection is first read.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Reflection.Emit;
using System.Reflection;
using Kernel.Data;
using Kernel.Description;

namespace Kernel.Description
{
    /// <summary>Желтая таблица описания сущности.</summary>
    public class Entity : CustomDescription
    {
        /// <summary>
        /// Built on the first read of PropertyCollection and never reset here, so it holds the
        /// attributes and relationships present at that moment.
        /// </summary>
        private PropertyDescriptorCollection fPropertyCollection;
        private string fTableName;
        private eSortType fSortType;
        private Attribute fSortAttribute;
        internal int DSCount = 0;
        /// <summary>
        /// Count of incoming Link relationships, raised by RelationShip.ReadData; the value before
        /// each increment becomes that relationship's llIndex, so indexes run 0, 1, 2 in reading
        /// order.
        /// </summary>
        internal int LinksCount = 0;
        /// <summary>
        /// Count of outgoing Owner relationships, raised by RelationShip.ReadData to hand out
        /// clIndex positions.
        /// </summary>
        internal int ChildsCount = 0;
        internal long CurrentID = 0;

        /// <summary>
        /// Constructor of RealisationType called by the emitted NewInstance method; captured on the
        /// first call only.
        /// </summary>
        ConstructorInfo ctor;

        /// <summary>Конструктор.</summary>
        /// <param name="aOwner"> Совладелец.</param>
        public Entity(CustomDescription aOwner) : base(aOwner)
        {
        }

        /// <summary>
        /// Sets the data-source position of every attribute and every incoming relationship to -1;
        /// outgoing relationships keep theirs.
        /// </summary>
        internal void ClearDataSourceData()
        {
            foreach (Attribute i in Attributes)
            {
                i.dsIndex = -1;
            }
            foreach (RelationShip i in inRS)
            {
                i.dsIndex = -1;
            }
        }
        /// <summary>
        /// Relationships in which this entity is Entity_2; RelationShip.ReadData adds them, this
        /// class's ReadData does not.
        /// </summary>
        private DescriptionsList<RelationShip> finRS =
            new DescriptionsList<RelationShip>();
        /// <summary>
        /// Relationships in which this entity is Entity_1, also filled by RelationShip.ReadData.
        /// </summary>
        private DescriptionsList<RelationShip> foutRS =
            new DescriptionsList<RelationShip>();
        private DescriptionsList<Attribute> fAttributes =
            new DescriptionsList<Attribute>();
        /// <summary> Разобрать тело тега.</summary>
        /// <param name="aNode"> Узел. </param>
        /// <param name="aDefault"> Значение по умолчанию.</param>
        protected override void ReadData(XmlElement aNode, bool aDefault)
        {
            base.ReadData(aNode, aDefault);
            string txt = "";
            fTableName = aNode.GetAttribute("Table");
            Condition = aNode.GetAttribute("Condition");
            // Attributes are read before the sort attribute is resolved, because the lookup below
            // searches this list.
            ReadSection(aNode, aDefault, "Attribute", Attributes, typeof(Attribute));
            txt = aNode.GetAttribute("SortType");
            // A missing SortType leaves the current sort type and sort attribute unchanged; an
            // unknown name makes Enum.Parse throw.
            if (txt != "")
            {
                fSortType = (eSortType)Enum.Parse(typeof(eSortType), txt);
                if (SortType != eSortType.None)
                {
                    txt = aNode.GetAttribute("SortAttribute");
                    // The keyed indexer throws KeyNotFoundException when no attribute has this
                    // code, including an empty code when SortAttribute is absent.
                    fSortAttribute = Attributes[txt];
                }
            }
        }

        /// <summary>Запись тело тегов.</summary>
        /// <param name="aNode">Узел.</param>
        protected override void WriteData(XmlElement aNode)
        {
            base.WriteData(aNode);
            // Default descriptions stop after the base data, so none of the entity's own fields
            // are written.
            if (Default)
            {
                return;
            }
            aNode.SetAttribute("Table", fTableName);
            aNode.SetAttribute("Condition", Condition);
            // SortType is always written and SortAttribute only when set; ReadData reads
            // SortAttribute only for a sort type other than None.
            aNode.SetAttribute("SortType", fSortType.ToString());
            if ( fSortAttribute != null )
            {
                aNode.SetAttribute("SortAttribute", fSortAttribute.Code);
            }
            WriteSection(aNode, "Attribute", Attributes);
        }

        /// <summary>Получить тип реализации по умолчанию.</summary>
        /// <returns>Тип реализации.</returns>
        protected override Type GetDefaultRealisationClass()
        {
            return typeof(DMObject);
        }

        /// <summary>Модель данных.</summary>
        [Browsable(false)]
        public new DataModel DataModel
        {
            get
            {
                // The owner is cast directly, so an owner that is not a DataModel throws
                // InvalidCastException.
                return (DataModel)fOwner;
            }
        }

        /// <summary>Имя таблицы в БД.</summary>
        public string TableName
        {
            get { return fTableName; }
            set { fTableName = value; }
        }

        /// <summary>Тип сортировки объекта.</summary>
        public eSortType SortType
        {
            get { return fSortType; }
            set { fSortType = value; }
        }

        /// <summary>Атрибут описания сущности, поле которого будет использоваться при сортировке.</summary>
        [TypeConverter(typeof(Kernel.Design.AttributeTypeConverter))]
        public Attribute SortAttribute
        {
            get { return fSortAttribute; }
            set
            {
                fSortAttribute = value;
            }
        }

        /// <summary>Список аттрибутов.</summary>
        [Browsable(false)]
        public DescriptionsList<Attribute> Attributes
        {
            get { return fAttributes; }
        }

       /// <summary>Список входных связей.</summary>
        [Browsable(false)]
        public DescriptionsList<RelationShip> inRS
        {
            get { return finRS; }
        }
        /// <summary>Список выходных связей. (Список владельца)</summary>
        [Browsable(false)]
        public DescriptionsList<RelationShip> outRS
        {
            get { return foutRS; }
        }

        /// <summary>Полное имя таблицы.</summary>
        /// <returns>Полное имя таблицы с префиксом.</returns>
        public string FullTableName
        {
            get
            {
                // Prefix and table name are joined without a separator, e.g. prefix T_ and table
                // Orders give T_Orders.
                return DataModel.Prefix + fTableName;
            }
        }

        /// <summary>Условие отображения данных фильтраци. </summary>
        public string Condition { get; set; }

        /// <summary>Библиотека описаний свойств объекта.</summary>
        [Browsable(false)]
        public PropertyDescriptorCollection PropertyCollection
        {
            get
            {
                // Descriptors are added in a fixed order: all attributes, then incoming Link
                // relationships as link properties, then outgoing Owner relationships as
                // child-list properties.
                if (fPropertyCollection == null)
                {
                    fPropertyCollection = new PropertyDescriptorCollection(null);
                    foreach (Attribute i in Attributes)
                    {
                        fPropertyCollection.Add(new PSPropertyDescriptor(i));
                    }
                    foreach (RelationShip i in inRS)
                    {
                        if (i.RoleType == eRoleType.Link)
                        {
                            fPropertyCollection.Add(new Kernel.Data.PSLinkPropertyDescriptor(i));
                        }
                    }
                    foreach (RelationShip i in outRS)
                    {
                        if (i.RoleType == eRoleType.Owner)
                        {
                            fPropertyCollection.Add(new Kernel.Data.PSChildsPropertyDescriptor(i, null));
                        }
                    }
                }
                return fPropertyCollection;
            }
        }

        /// <summary>Получить описание связи по коду.</summary>
        /// <param name="aCode">Код связи.</param>
        /// <returns>Описание связи.</returns>
        public RelationShip GetRS(string aCode)
        {
            RelationShip i;
            // Incoming relationships are searched first; otherwise the outgoing list's indexer is
            // used, which throws when the code is in neither list.
            if (!inRS.TryGetDescription(aCode, out i))
                i = outRS[aCode];
            return i;
        }

        /// <summary>Дополнительный список БРИ.</summary>
        [Browsable(false)]
        public DescriptionsList<AttachedBusinessRule> AttachedBusinessRules
        {
            get { return attachedBusinessRules; }
        }

        /// <summary>Якщо для даної сущості задані ключові поля.</summary>
        public bool IsKeyExists
        {
            get
            {
                // True when any attribute, or any incoming Link relationship, is marked PartOfKey;
                // Owner relationships in inRS are ignored.
                bool exs = false;
                foreach (Attribute i in Attributes)
                    exs |= i.PartOfKey;
                foreach (RelationShip i in inRS)
                    exs |= i.RoleType == eRoleType.Link && i.PartOfKey;
                return exs;
            }
        }
        private delegate DMObject CreateCtor(DMObjectList aList);
        private CreateCtor createdCtorDelegate;
        /// <summary>Создание нового экземпляра сущности.</summary>
        /// <param name="aList">Список принадлежности.</param>
        public DMObject NewInstance(DMObjectList aList)
        {
            // The constructor call is emitted on the first call only; later calls reuse the
            // delegate, so a later change of RealisationType is not picked up.
            if (createdCtorDelegate == null)
            {
                // The emitted code passes exactly one DMObjectList argument, so the first public
                // constructor returned here must accept it.
                ctor = RealisationType.GetConstructors()[0]; // Создание конструктора класса

                DynamicMethod dynMethod = new DynamicMethod(
                    "NewInstance",
                    typeof(DMObject), 
                    new Type[] { typeof(DMObjectList) });

                ILGenerator ilGen = dynMethod.GetILGenerator();

                // Loads the DMObjectList argument, constructs the object with it and returns it,
                // avoiding a reflective invoke on each call.
                ilGen.Emit(OpCodes.Ldarg_0); 
                // Emit IL code to call the constructor with this value.
                ilGen.Emit(OpCodes.Newobj, ctor);
                ilGen.Emit(OpCodes.Ret);

                // Create delegate from dynamic method
                createdCtorDelegate = (CreateCtor)dynMethod.CreateDelegate(typeof(CreateCtor));
            }
            return createdCtorDelegate.Invoke(aList);
        }
    }
}

/*
 * Describes a relationship between two entities, with Entity_1 on the outgoing side and Entity_2
 * on the incoming side. ReadData parses the column, role, data and relation types from XML,
 * resolves both entities by code in the data model and registers this relationship in their outRS
 * and inRS lists, numbering Owner relationships among Entity_1's child lists and Link
 * relationships among Entity_2's links. WriteData writes the same attributes back. NewLink and
 * NewList create link objects or child lists of the realisation type through constructor calls
 * emitted once and cached per relationship.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using Kernel.Data;

namespace Kernel.Description
{
    /// <summary>Желтая таблица описания связи между сущностями.</summary>
    public class RelationShip : CustomDescription
    {
        private Entity fEntity_1;
        private Entity fEntity_2;
        private eRoleType fRoleType;
        private eDataType fDataType;
        private eRelationType fRelationType;
        private string fColumn;
        private bool fMandForEnt1;
        private bool fMandForEnt2;
        /// <summary>
        /// Flag set read from the optional DEOptions attribute; it has no setter, so only ReadData
        /// changes it.
        /// </summary>
        private DEOptions dEOptions;

        /// <summary>
        /// Constructors called by the emitted NewLink and NewList methods, captured on their first
        /// calls.
        /// </summary>
        ConstructorInfo linkCtor;
        ConstructorInfo listCtor;

        /// <summary>Конструктор.</summary>
        /// <param name="aOwner"> Совладелец.</param>
        public RelationShip(CustomDescription aOwner) : base(aOwner)
        {
        }

        /// <summary>Параметры отображения и редактирования.</summary>
        public DEOptions DEOptions
        {
            get { return dEOptions; }
        }

        /// <summary> Разобрать тело тега.</summary>
        /// <param name="aNode"> Узел. </param>
        /// <param name="aDefault"> Значение по умолчанию.</param>
        protected override void ReadData(XmlElement aNode, bool aDefault)
        {
            base.ReadData(aNode, aDefault);
            fColumn = aNode.GetAttribute("Column");
            // RoleType, DataType and RelationType are required; an empty or unknown value makes
            // Enum.Parse throw.
            fRoleType = (eRoleType)Enum.Parse(typeof(eRoleType), aNode.GetAttribute("RoleType"));
            fDataType = (eDataType)Enum.Parse(typeof(eDataType), aNode.GetAttribute("DataType"));
            fRelationType = (eRelationType)Enum.Parse(typeof(eRelationType), aNode.GetAttribute("RelationType"));
            string txt = aNode.GetAttribute("Entity_1");
            if (txt != "")
            {
                // Resolved against the data model's entities as they stand when this relationship
                // is read.
                fEntity_1 = DataModel.Entities[txt];
            }
            if (fEntity_1 != null)
            {
                // DescriptionsList.Add also sets OwnerList, so when both ends exist OwnerList ends
                // up as Entity_2's inRS after the second Add.
                fEntity_1.outRS.Add(this);
                // For an Owner relationship the counter is raised and clIndex takes the position
                // before it: the third Owner relationship of an entity gets ChildsCount 3 and
                // clIndex 2.
                if (RoleType == eRoleType.Owner)
                {
                    Entity_1.ChildsCount++;
                }
                clIndex = Entity_1.ChildsCount - 1;
            }
            txt = aNode.GetAttribute("Entity_2");
            if (txt != "")
            {
                fEntity_2 = DataModel.Entities[txt];
            }
            if (Entity_2 != null)
            {
                fEntity_2.inRS.Add(this);
                if (RoleType == eRoleType.Link)
                {
                    // Link relationships are numbered among Entity_2's links: the first gets
                    // LinksCount 1 and llIndex 0.
                    Entity_2.LinksCount++;
                    llIndex = Entity_2.LinksCount - 1;
                }
            }
            // Both mandatory flags are required; bool.Parse throws on an empty or non-boolean
            // value.
            fMandForEnt1 = bool.Parse(aNode.GetAttribute("MandForEnt1"));
            fMandForEnt2 = bool.Parse(aNode.GetAttribute("MandForEnt2"));
            // PartOfKey and DEOptions are optional; when absent, their current values stay.
            if (aNode.GetAttribute("PartOfKey") != string.Empty)
            {
                PartOfKey = bool.Parse(aNode.GetAttribute("PartOfKey"));
            }
            if (aNode.GetAttribute("DEOptions") != string.Empty)
            {
                // Parsing is case-sensitive and accepts comma-separated flags such as Mandatory,
                // Replacement, the same form ToString produces in WriteData.
                dEOptions = (DEOptions)Enum.Parse(typeof(DEOptions), aNode.GetAttribute("DEOptions"), false);
            }
        }

        /// <summary>Запись тела тега.</summary>
        /// <param name="aNode">Узел.</param>
        protected override void WriteData(XmlElement aNode)
        {
            base.WriteData(aNode);
            // Default descriptions write only the base data.
            if (Default)
            {
                return;
            }
            aNode.SetAttribute("Column", fColumn);
            aNode.SetAttribute("RoleType", fRoleType.ToString());
            aNode.SetAttribute("DataType", fDataType.ToString());
            aNode.SetAttribute("RelationType", fRelationType.ToString());
            // Entity codes are written only when set, matching ReadData, which skips empty codes.
            if (fEntity_1 != null)
            {
                aNode.SetAttribute("Entity_1", fEntity_1.Code);
            }
            if (fEntity_2 != null)
            {
                aNode.SetAttribute("Entity_2", fEntity_2.Code);
            }
            aNode.SetAttribute("MandForEnt1", fMandForEnt1.ToString());
            aNode.SetAttribute("MandForEnt2", fMandForEnt2.ToString());
            aNode.SetAttribute("PartOfKey", PartOfKey.ToString());
            // Written even when no flag is set; the text None parses back because None is a
            // defined value.
            aNode.SetAttribute("DEOptions", DEOptions.ToString());
        }

        /// <summary>Получить тип реализации по умолчанию.</summary>
        /// <returns>Тип реализации.</returns>
        protected override Type GetDefaultRealisationClass()
        {
            // Owner relationships default to a child list, the calculated kind for Calculated
            // data; Link relationships default to a single link object.
            if (RoleType == eRoleType.Owner)
            {
                if (DataType == eDataType.Calculated)
                {
                    return typeof(DMCalcObjectList);
                }
                return typeof(DMObjectList);
            }
            return typeof(DMLink);
        }

        /// <summary>Модель данных.</summary>
        [Browsable(false)]
        public new DataModel DataModel
        {
            get
            {
                return (DataModel)fOwner;
            }
        }

        /// <summary>Первая сущность (владелец связи).</summary>
        public Entity Entity_1
        {
            get { return fEntity_1; }
            set { fEntity_1 = value; }
        }

        /// <summary>Вторая сущность.</summary>
        public Entity Entity_2
        {
            get { return fEntity_2; }
            set { fEntity_2 = value; }
        }

        /// <summary>Поле в БД.</summary>
        public string Column
        {
            get { return fColumn; }
            set { fColumn = value; }
        }

        /// <summary>Роль связи.</summary>
        public eRoleType RoleType
        {
            get { return fRoleType; }
            set { fRoleType = value; }
        }

        /// <summary>Вид хранимых данных.</summary>
        public eDataType DataType
        {
            get { return fDataType; }
            set { fDataType = value; }
        }

        /// <summary>Вид связи.</summary>
        public eRelationType RelationType
        {
            get { return fRelationType; }
            set { fRelationType = value; }
        }

        /// <summary>Обязательность для первой сущности.</summary>
        public bool MandForEnt1
        {
            get { return fMandForEnt1; }
            set { fMandForEnt1 = value; }
        }

        /// <summary>Обязательность для второй сущности.</summary>
        public bool MandForEnt2
        {
            get { return fMandForEnt2; }
            set { fMandForEnt2 = value; }
        }

        /// <summary>Индекс в источнике данных.</summary>
        public int dsIndex { get; internal set; }

        /// <summary>Индекс в списке ссылок.</summary>
        public int llIndex { get; internal set; }

        /// <summary>Индекс в списке дочерних списков.</summary>
        public int clIndex { get; internal set; }

        /// <summary>Входит в ключ.</summary>
        public bool PartOfKey { get; set; }

        /// <summary>Дополнительный список БРИ.</summary>
        public DescriptionsList<AttachedBusinessRule> AttachedBusinessRules
        {
            get { return attachedBusinessRules; }
        }

        private delegate DMLink CreateCtorLink(DMObject aObject, RelationShip aRS);
        private CreateCtorLink createdCtorLink;
        /// <summary>Создание новой ссылки.</summary>
        /// <param name="aObject">Объект, которому принадлежит ссылка.</param>
        public DMLink NewLink(DMObject aObject)
        {
            // Emitted and compiled on the first call; later calls reuse the delegate even if
            // RealisationType changes.
            if (createdCtorLink == null)
            {
                // The first public constructor must take a DMObject and a RelationShip in that
                // order, since the emitted code pushes exactly those two arguments.
                linkCtor = RealisationType.GetConstructors()[0];

                DynamicMethod dynMethod = new DynamicMethod(
                    "NewLink",
                    typeof(DMLink),
                    new Type[] { typeof(DMObject), typeof(RelationShip) });

                ILGenerator ilGen = dynMethod.GetILGenerator();
                ilGen.Emit(OpCodes.Ldarg_0);
                ilGen.Emit(OpCodes.Ldarg_1);
                ilGen.Emit(OpCodes.Newobj, linkCtor);
                ilGen.Emit(OpCodes.Ret);

                createdCtorLink = (CreateCtorLink)dynMethod.CreateDelegate(typeof(CreateCtorLink));
            }
            // This relationship is passed as the constructor's second argument.
            return createdCtorLink.Invoke(aObject, this);
        }

        private delegate DMObjectList CreateCtorList(DataManager aDatamanger, DMObject aOwner, RelationShip aDescriptor);
        private CreateCtorList createdCtorList;
        /// <summary>Создание нового списка дочерних объектов.</summary>
        /// <param name="aDataManager">Менеджер данных.</param>
        /// <param name="aObject">Объект-владелец списка.</param>
        public DMObjectList NewList(DataManager aDataManager, DMObject aObject)
        {
            if (createdCtorList == null)
            {
                // The list constructor must accept a DataManager, the owner DMObject and a
                // RelationShip in this order, matching the three arguments loaded below.
                listCtor = RealisationType.GetConstructors()[0];

                DynamicMethod dynMethod = new DynamicMethod(
                    "NewList",
                    typeof(DMObjectList),
                    new Type[] { typeof(DataManager), typeof(DMObject), typeof(RelationShip) });

                ILGenerator ilGen = dynMethod.GetILGenerator();
                ilGen.Emit(OpCodes.Ldarg_0);
                ilGen.Emit(OpCodes.Ldarg_1);
                ilGen.Emit(OpCodes.Ldarg_2);
                ilGen.Emit(OpCodes.Newobj, listCtor);
                ilGen.Emit(OpCodes.Ret);

                createdCtorList = (CreateCtorList)dynMethod.CreateDelegate(typeof(CreateCtorList));
            }
            // Each call builds a new list, passing this relationship as the descriptor argument.
            return createdCtorList.Invoke(aDataManager, aObject, this);
        }
    }
}

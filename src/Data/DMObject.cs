/*
 * Holds one entity instance in three arrays sized from the entity description: stored attribute
 * values, link objects made up front, and child lists made on first access. GetValue returns
 * values either as stored or converted into the active unit system, and SetValue converts the
 * other way. SetValue then runs mandatory, value and access checks and makes the change inside an
 * action group that logs it in Modifications, re-sorts the list and fires change rules. Delete and
 * copying follow the same pattern of checks first and logged grouped steps after. Comparison, key
 * search and path strings keep lists sorted, find duplicate keys and locate an object again by
 * list codes and IDs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Kernel.Description;

namespace Kernel.Data
{
    /// <summary>
    /// Объект данных: значения атрибутов, ссылки и дочерние списки одного экземпляра сущности.
    /// Все изменения идут через менеджер данных и попадают в протокол изменений.
    /// </summary>
    public class DMObject : IComparable
    {
        /// <summary>
        /// Indexed by each attribute's vlIndex; binary attributes keep one holder object for life,
        /// while other slots are replaced wholesale.
        /// </summary>
        internal object[] fValues;
        /// <summary>
        /// One DMLink per link relationship, indexed by llIndex.
        /// </summary>
        internal DMLink[] Links;
        /// <summary>
        /// Indexed by clIndex and null until Childs first reads the list.
        /// </summary>
        private DMObjectList[] fChilds;

        public DMObject(DMObjectList aList)
        {
            List = aList;
            Status = eObjectStatus.New;
            Entity lEntity = aList.Descriptor.Entity_2;
            fValues = new object[lEntity.DSCount];
            // Binary-data attributes get their holder now, built from this object and the
            // attribute; CopyValuesAndChilds later writes into that holder's Value rather than
            // replacing the slot.
            foreach (Kernel.Description.Attribute lAttr in lEntity.Attributes)
                if (!lAttr.Calculated && lAttr.IsBinaryData)
                    fValues[lAttr.vlIndex] = Activator.CreateInstance(lAttr.ValueType, this, lAttr);
            Links = new DMLink[lEntity.LinksCount];
            // Only inbound relationships with the Link role get a DMLink.
            foreach (RelationShip lRS in lEntity.inRS)
                if (lRS.RoleType == eRoleType.Link)
                    Links[lRS.llIndex] = lRS.NewLink(this);
            // Child lists are left empty here, so constructing an object reads nothing from the
            // data source.
            fChilds = new DMObjectList[lEntity.ChildsCount];
        }

        #region Properties

        public DMObjectList List { get; private set; }
        public Entity Descriptor { get { return List.Descriptor.Entity_2; } }
        public DataManager DataManager { get { return List.DataManager; } }
        public DMObject Owner { get { return List.Owner; } }
        public eDataType DataType { get { return List.DataType; } }
        public long ID { get; internal set; }
        public object Tag { get; set; }
        public eObjectStatus Status { get; internal set; }
        public bool Deleted { get { return Status == eObjectStatus.Deleted; } }
        /// <summary>
        /// Linear search on every call; it gives -1 once the object has left the list, as after
        /// GroupDelete.
        /// </summary>
        public int Index { get { return List.fObjects.IndexOf(this); } }

        /// <summary>Сущность объекта взята из описания по умолчанию</summary>
        public bool IsDefault { get { return Descriptor.Default; } }

        #endregion

        #region Значения

        public object GetValue(int aIndex)
        {
            return GetValue(Descriptor.Attributes[aIndex], false);
        }

        public object GetValue(string aCode)
        {
            return GetValue(aCode, false);
        }

        public object GetValue(string aCode, bool aSource)
        {
            return GetValue(Descriptor.Attributes[aCode], aSource);
        }

        /// <summary>
        /// Значение атрибута: aSource = true - хранимое, иначе в активной системе единиц
        /// </summary>
        public object GetValue(Kernel.Description.Attribute aAttribute, bool aSource)
        {
            // A calculated attribute invokes its realisation method on every read, with nothing
            // cached; with aSource false the value passes through UnitSystem.GetValueInUS for the
            // manager's unit system.
            object lValue = aAttribute.Calculated ? aAttribute.RealizationMethod.Invoke(this, null) : fValues[aAttribute.vlIndex];
            return aSource ? lValue : UnitSystem.GetValueInUS(DataManager.UnitSystem, aAttribute, lValue);
        }

        /// <summary>
        /// Хранимое значение; при aCatchError ошибка вычисления дает null
        /// </summary>
        public object GetSourceValue(int aIndex, bool aCatchError)
        {
            try
            {
                return GetValue(Descriptor.Attributes[aIndex], true);
            }
            catch (Exception)
            {
                // Compare passes true here, so a calculated attribute that throws sorts as null
                // instead of breaking a sort or a key search.
                if (aCatchError)
                    return null;
                throw;
            }
        }

        public double? GetDouble(string aCode, bool aSource)
        {
            object lValue = GetValue(aCode, aSource);
            return lValue == null ? (double?)null : Convert.ToDouble(lValue);
        }

        /// <summary>
        /// Хранимое значение в единице измерения aMUID измерения домена атрибута
        /// </summary>
        public double? GetDouble(string aCode, long aMUID)
        {
            double? lValue = GetDouble(aCode, true);
            if (lValue == null)
                return null;
            Domain lDomain = DataManager.GetDomain(Descriptor.Attributes[aCode].Domain.ID);
            // The stored value is converted from the domain's base unit, within the domain's
            // measure, to the unit aMUID.
            return Calculator.ConvertValue(DataManager, lDomain.Measure.ID, lDomain.BaseMU.ID, aMUID, lValue.Value);
        }

        public string GetAsString(string aCode)
        {
            Kernel.Description.Attribute lAttr = Descriptor.Attributes[aCode];
            object lValue = GetValue(lAttr, false);
            if (lValue == null)
                return string.Empty;
            // Order matters: a value list yields its label, then a domain with an active unit
            // system yields that domain's formatting of the number, and only otherwise is ToString
            // used.
            if (lAttr.ValueList.Length > 0)
                return ValueLabelPair.GetPair(lAttr.ValueList, lValue).Label;
            if (lAttr.Domain != null && DataManager.UnitSystem != null)
                return Domain.GetAsString(lAttr.Domain.ID, DataManager.UnitSystem, Convert.ToDouble(lValue));
            return lValue.ToString();
        }

        internal void InternalSetValue(int aIndex, object aValue)
        {
            // Writes the slot directly, with no conversion, checks, log entry or undo.
            fValues[aIndex] = aValue;
        }

        /// <summary>
        /// Приводит значение к типу атрибута
        /// </summary>
        private static object ToValueType(Kernel.Description.Attribute aAttribute, object aValue)
        {
            // Null values, attributes with no ValueType and values already of that type pass
            // through unchanged.
            if (aValue == null || aAttribute.ValueType == null || aAttribute.ValueType.IsInstanceOfType(aValue))
                return aValue;
            // TimeSpan is not IConvertible, so Convert.ChangeType cannot make one and strings are
            // parsed instead.
            if (aValue is string && aAttribute.ValueType.Equals(typeof(TimeSpan)))
                return TimeSpan.Parse((string)aValue);
            // Invariant culture means the string "12.5" becomes 12.5 whatever the current culture
            // is.
            return Convert.ChangeType(aValue, aAttribute.ValueType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Значение в единицах активной системы - в хранимое значение
        /// </summary>
        internal object CalculateSource(Kernel.Description.Attribute aAttribute, object aValue)
        {
            aValue = ToValueType(aAttribute, aValue);
            if (aValue != null && aAttribute.Domain != null && DataManager.UnitSystem != null)
                aValue = DataManager.UnitSystem.GetValueFromUS(aAttribute, (double)aValue);
            return aValue;
        }

        public void SetValue(string aCode, object aValue)
        {
            SetValue(Descriptor.Attributes[aCode], aValue, false);
        }

        public void SetValue(Kernel.Description.Attribute aAttribute, object aValue, bool aSource)
        {
            if (aAttribute.Calculated)
                throw new ObjectValueChangeException(this, aAttribute.Code, Resource.err_TryChangeCalcAttr);
            // Objects of a calculated list accept values only while that list is calculating.
            if (DataType == eDataType.Calculated && !List.Calculating)
                throw new ObjectValueChangeException(this, aAttribute.Code, Resource.err_TryEditCalcObject);

            aValue = aSource ? ToValueType(aAttribute, aValue) : CalculateSource(aAttribute, aValue);
            // Calculated lists store the value directly: no checks, no log entry and no undo.
            if (DataType == eDataType.Calculated)
            {
                InternalSetValue(aAttribute.vlIndex, aValue);
                return;
            }
            // Compared after conversion, so writing the value a slot already holds returns before
            // any check, log entry or rule.
            if (Equals(fValues[aAttribute.vlIndex], aValue))
                return;
            // The mandatory test comes after the equality test, so writing null to a slot that is
            // already null does not throw.
            if (aValue == null && aAttribute.Mandatoty)
                throw new ObjectValueChangeException(this, aAttribute.Code, string.Format(Resource.err_fmt_ValueIsMandatory, aAttribute.Name));

            // Attribute checks and then domain checks see the new value before anything changes.
            foreach (Check lCheck in aAttribute.Checks)
                CustomCheck.Check(lCheck, this, aAttribute, aValue);
            if (aAttribute.Domain != null)
                foreach (Check lCheck in aAttribute.Domain.Checks)
                    CustomCheck.Check(lCheck, this, aAttribute, aValue);

            // Access control applies only when a controller is set and only to objects of
            // data-source lists.
            if (DataManager.DataAccessController != null && DataType == eDataType.DataSource)
            {
                string lMessage;
                if (!DataManager.DataAccessController.CanChangeObject(this, out lMessage))
                    throw new ObjectValueChangeException(this, aAttribute.Code, lMessage);
            }

            // The change runs as one group, so its log entry, re-sort and any rule corrections are
            // undone together.
            DataManager.ExecuteActionAsGroup(new GroupEventHandler(GroupSetValue), new object[] { aAttribute, aValue });
        }

        private object GroupSetValue(object aData)
        {
            Kernel.Description.Attribute lAttr = (Kernel.Description.Attribute)((object[])aData)[0];
            // The old value and status are kept before the write, so the ValueChanged entry can
            // restore both on undo.
            object lOldValue = fValues[lAttr.vlIndex];
            eObjectStatus lOldStatus = Status;
            if (Status == eObjectStatus.Saved)
                Status = eObjectStatus.Changed;
            fValues[lAttr.vlIndex] = ((object[])aData)[1];
            DataManager.Modifications.Add(new ValueChanged(this, lAttr, lOldStatus, lOldValue, fValues[lAttr.vlIndex]));

            // When the sort attribute changes, the object is taken out and put back at the
            // BinarySearch position: with sort values 1, 3 and 7, a new value 5 gives ~2, so it
            // goes in at index 2.
            if (Descriptor.SortType != eSortType.None && lAttr == Descriptor.SortAttribute)
            {
                List.fObjects.Remove(this);
                int lIndex = List.fObjects.BinarySearch(this);
                List.fObjects.Insert(lIndex < 0 ? ~lIndex : lIndex, this);
            }
            // Skipped while Copying is set, so during CopyTo a copy may share its source's key.
            if (!DataManager.Copying)
                ObjectListUniqueConstraintViolated.Check(this);
            // Rules attached for Change run CheckAndCorrect on this object, and any correction
            // joins the same group.
            foreach (AttachedBusinessRule lRule in lAttr.AttachedBusinessRules)
                if (lRule.IsCheckOn(CheckOnType.Change))
                    lRule.BusinessRule.GetRealisation().CheckAndCorrect(lRule.BusinessRule, this, false);
            return null;
        }

        /// <summary>Вызывается после отмены изменения значения атрибута</summary>
        protected internal virtual void OnUndoValueChange(Kernel.Description.Attribute aAttribute)
        {
        }

        #endregion

        #region Ссылки и дочерние списки

        public DMLink GetLink(int aIndex)
        {
            return Links[aIndex];
        }

        public DMLink GetLink(string aCode)
        {
            // The code is looked up among the entity's inbound relationships.
            return GetLink(Descriptor.inRS[aCode]);
        }

        public DMLink GetLink(RelationShip aRelationShip)
        {
            return Links[aRelationShip.llIndex];
        }

        public DMObject GetLinkedObject(int aIndex)
        {
            return Links[aIndex].Object;
        }

        /// <summary>Дочерний список по позиции связи в outRS сущности</summary>
        public DMObjectList Childs(int aIndex)
        {
            return Childs(Descriptor.outRS[aIndex]);
        }

        public DMObjectList Childs(string aCode)
        {
            return Childs(Descriptor.outRS[aCode]);
        }

        /// <summary>Список создается и читается при первом обращении; вычисляемый - пересчитывается</summary>
        public DMObjectList Childs(RelationShip aRelationShip)
        {
            // The first access creates and reads the list; if reading throws, the slot is cleared
            // again so the next call retries instead of returning a half-read list.
            DMObjectList lList = fChilds[aRelationShip.clIndex];
            if (lList == null)
            {
                lList = aRelationShip.NewList(DataManager, this);
                fChilds[aRelationShip.clIndex] = lList;
                try
                {
                    lList.ReadData();
                }
                catch
                {
                    fChilds[aRelationShip.clIndex] = null;
                    throw;
                }
            }
            else if (lList is DMCalcObjectList)
                lList.ReadData();
            return lList;
        }

        /// <summary>Ближайший из объекта и его владельцев с сущностью aCode</summary>
        public DMObject GetParent(string aCode)
        {
            // Starts with this object itself and walks up through owners; the result is null when
            // none has entity code aCode.
            DMObject lObject = this;
            while (lObject != null && lObject.Descriptor.Code != aCode)
                lObject = lObject.Owner;
            return lObject;
        }

        public virtual bool CanBeUsed(DMLink aLink, DMObject aObject)
        {
            return true;
        }

        #endregion

        #region Жизненный цикл

        internal void FillNew()
        {
            // Binary and calculated attributes are skipped; a non-empty string default from the
            // description wins over GetDefaultValue, and both pass through ToValueType, so a
            // default "0" gets the attribute's type.
            foreach (Kernel.Description.Attribute lAttr in Descriptor.Attributes)
                if (!lAttr.Calculated && !lAttr.IsBinaryData)
                {
                    string lDefault = lAttr.DefaultValue as string;
                    fValues[lAttr.vlIndex] = ToValueType(lAttr, string.IsNullOrEmpty(lDefault) ? lAttr.GetDefaultValue() : lDefault);
                }
            // With index sorting, the sort attribute takes the object's current position, which is
            // -1 while the object is not yet in fObjects.
            if (Descriptor.SortType == eSortType.Index)
                fValues[Descriptor.SortAttribute.vlIndex] = ToValueType(Descriptor.SortAttribute, Index);
            InternalFillNew();
        }

        protected virtual void InternalFillNew()
        {
        }

        internal void ChildCreating(DMObjectList aList)
        {
            InternalChildCreating(aList);
        }

        protected virtual void InternalChildCreating(DMObjectList aList)
        {
        }

        protected virtual void InternalChildDeleting(DMObject aObject)
        {
        }

        public void Delete()
        {
            // Every check comes first: calculated list, already deleted, access controller, then
            // delete rules of the entity and of the list. Only after that are the owner, the data
            // source and the group involved.
            if (DataType == eDataType.Calculated)
                throw new ObjectDeleteException(this, Resource.err_TryDeleteCalcObject);
            if (Deleted)
                throw new ObjectDeleteException(this, Resource.err_TryDeleteDeletedObject);
            if (DataManager.DataAccessController != null && DataType == eDataType.DataSource)
            {
                string lMessage;
                if (!DataManager.DataAccessController.CanDeleteObject(this, out lMessage))
                    throw new ObjectDeleteException(this, lMessage);
            }
            CheckRules(Descriptor.AttachedBusinessRules, CheckOnType.Delete);
            CheckRules(List.Descriptor.AttachedBusinessRules, CheckOnType.Delete);
            if (Owner != null)
                Owner.InternalChildDeleting(this);
            // New objects were never stored, so only the data source is consulted for objects of
            // data-source lists that are not new.
            if (Status != eObjectStatus.New && DataType == eDataType.DataSource)
                DataManager.DataSource.TryDeleteObject(this);
            DataManager.ExecuteActionAsGroup(new GroupEventHandler(GroupDelete), null);
        }

        private object GroupDelete(object aData)
        {
            // Owned child lists that are not calculated are emptied from the last object back,
            // each through GroupDelete directly, so Delete's checks are not repeated for children.
            foreach (RelationShip lRS in Descriptor.outRS)
                if (lRS.RoleType == eRoleType.Owner)
                {
                    DMObjectList lList = Childs(lRS);
                    if (lList.DataType != eDataType.Calculated)
                        while (lList.Last != null)
                            lList.Last.GroupDelete(null);
                }
            eObjectStatus lOldStatus = Status;
            Status = eObjectStatus.Deleted;
            // The log entry keeps the old status, so undo can restore the object; removal from the
            // list comes last.
            DataManager.Modifications.Add(new ObjectDeleted(this, lOldStatus));
            List.fObjects.Remove(this);
            return null;
        }

        private void CheckRules(IEnumerable<AttachedBusinessRule> aRules, CheckOnType aCheckOn)
        {
            // Stops at the first rule whose Check fails and throws its GetMessage text; unlike
            // change rules, nothing is corrected here.
            foreach (AttachedBusinessRule lRule in aRules)
                if (lRule.IsCheckOn(aCheckOn))
                {
                    CustomBusinessRule lRealisation = lRule.BusinessRule.GetRealisation();
                    if (!lRealisation.Check(lRule.BusinessRule, this))
                        throw new ObjectCustomException(this, lRealisation.GetMessage(lRule.BusinessRule, this));
                }
        }

        internal void Save()
        {
            // Deleted objects cannot be saved; saved objects and objects of lists that are not
            // data-source lists are skipped, so saving twice writes once.
            if (Deleted)
                throw new ObjectCustomException(this, Resource.err_TrySaveDeletedObject);
            if (DataType == eDataType.DataSource && Status != eObjectStatus.Saved)
            {
                DataManager.DataSource.SaveData(this);
                Status = eObjectStatus.Saved;
            }
        }

        /// <summary>
        /// Проверка объекта: обязательные значения и ссылки, проверки значений, обязательные
        /// дочерние списки, уникальность ключа и бизнес-правила
        /// </summary>
        public void Check()
        {
            // Per attribute: mandatory value, value checks, then attribute rules; after that
            // mandatory links, mandatory owned child lists, key uniqueness and entity rules. A
            // failing check shown here throws, so one call stops at the first problem.
            foreach (Kernel.Description.Attribute lAttr in Descriptor.Attributes)
            {
                if (lAttr.Mandatoty && !lAttr.Calculated)
                    ObjectValueIsNullException.Check(this, lAttr);
                // Copied into a new list so adding the domain checks leaves the attribute's own
                // collection untouched.
                List<Check> lChecks = new List<Check>(lAttr.Checks);
                if (lAttr.Domain != null)
                    lChecks.AddRange(lAttr.Domain.Checks);
                foreach (Check lCheck in lChecks)
                {
                    string lError;
                    if (!CustomCheck.Check(lCheck, this, lAttr, out lError))
                        throw new ObjectValueChangeException(this, lAttr.Code, lError);
                }
                CheckRules(lAttr.AttachedBusinessRules, CheckOnType.Check);
            }
            foreach (RelationShip lRS in Descriptor.inRS)
                if (lRS.RoleType == eRoleType.Link && !DMLinkIsMandatoryException.Check(this, lRS))
                    throw new DMLinkIsMandatoryException(GetLink(lRS));
            foreach (RelationShip lRS in Descriptor.outRS)
                if (lRS.RoleType == eRoleType.Owner && lRS.MandForEnt1)
                    ObjectRSNotSpecifiedException.Check(this, lRS.Code);
            ObjectListUniqueConstraintViolated.Check(this);
            CheckRules(Descriptor.AttachedBusinessRules, CheckOnType.Check);
        }

        /// <summary>Переместить объект в списке на позицию aIndex (вернуть в список удаленный)</summary>
        internal void SetPosition(int aIndex)
        {
            List.fObjects.Remove(this);
            // Math.Min clamps to the end: position 9 in a list of 4 inserts at 4. An object no
            // longer in the list is put back, since Remove then just returns false.
            List.fObjects.Insert(Math.Min(aIndex, List.fObjects.Count), this);
        }

        #endregion

        #region Копирование

        public virtual void CopyTo(DMObject aObject, bool aCopyChilds)
        {
            // The target manager's previous Copying value is restored afterwards, so a copy nested
            // in an outer one, as in CloneObjectAction, keeps the outer setting.
            bool lCopying = aObject.DataManager.Copying;
            aObject.DataManager.Copying = true;
            try
            {
                aObject.DataManager.ExecuteActionAsGroup(new GroupEventHandler(GroupCopyTo), new object[] { aObject, aCopyChilds });
            }
            finally
            {
                aObject.DataManager.Copying = lCopying;
            }
        }

        private object GroupCopyTo(object aData)
        {
            DMObject lTarget = (DMObject)((object[])aData)[0];
            Dictionary<DMObject, DMObject> lCorrespondenceTable = new Dictionary<DMObject, DMObject>();
            // The table starts with this object and its target and is passed down while values and
            // children are copied; the links of every pair in it are copied after that. If child A
            // links to sibling B, A's copy then links to B's copy, while links to objects outside
            // the table keep their target.
            lCorrespondenceTable.Add(this, lTarget);
            CopyValuesAndChilds(lCorrespondenceTable, lTarget, (bool)((object[])aData)[1]);
            foreach (KeyValuePair<DMObject, DMObject> lPair in lCorrespondenceTable)
                lPair.Key.CopyLinks(lCorrespondenceTable, lPair.Value);
            lTarget.CopyComplite(this);
            return null;
        }

        /// <summary>Копирование завершено (aSource - источник копии)</summary>
        protected virtual void CopyComplite(DMObject aSource)
        {
        }

        internal void CopyValuesAndChilds(Dictionary<DMObject, DMObject> aCorrespondenceTable, DMObject aObject, bool aCopyChilds)
        {
            foreach (Kernel.Description.Attribute lAttr in Descriptor.Attributes)
                if (!lAttr.Calculated)
                {
                    // Binary data goes into the target's existing holder; other values are set
                    // with aSource true, so stored units are copied without conversion and the
                    // target's checks, log entry and rules still apply.
                    if (lAttr.IsBinaryData)
                        ((BinaryData)aObject.fValues[lAttr.vlIndex]).Value = ((BinaryData)fValues[lAttr.vlIndex]).Value;
                    else
                        aObject.SetValue(lAttr, fValues[lAttr.vlIndex], true);
                }
            // Only owned child lists that are not calculated are copied, each into the target's
            // matching list.
            if (aCopyChilds)
                foreach (RelationShip lRS in Descriptor.outRS)
                    if (lRS.RoleType == eRoleType.Owner && lRS.DataType != eDataType.Calculated)
                        Childs(lRS).CopyValuesAndChilds(aCorrespondenceTable, aObject.Childs(lRS), true);
        }

        /// <summary>Ссылки на скопированные объекты перенаправляются на их копии</summary>
        internal void CopyLinks(Dictionary<DMObject, DMObject> aCorrespondenceTable, DMObject aObject)
        {
            foreach (RelationShip lRS in Descriptor.inRS)
                if (lRS.RoleType == eRoleType.Link && lRS.DataType != eDataType.Calculated)
                {
                    DMObject lLinked = GetLink(lRS).Object;
                    DMObject lCopy;
                    // A null link or a target missing from the table is copied unchanged.
                    if (lLinked != null && aCorrespondenceTable.TryGetValue(lLinked, out lCopy))
                        lLinked = lCopy;
                    aObject.GetLink(lRS).Object = lLinked;
                }
        }

        #endregion

        #region Сравнение и поиск

        public virtual int CompareTo(object obj)
        {
            DMObject lOther = (DMObject)obj;
            // Sorts by the sort attribute when the entity has one, then by ID, so two objects
            // compare equal only when they share an ID.
            if (Descriptor.SortType != eSortType.None && Descriptor.SortAttribute != null)
            {
                int lResult = Compare(this, lOther, Descriptor.SortAttribute.Index);
                if (lResult != 0)
                    return lResult;
            }
            return ID.CompareTo(lOther.ID);
        }

        /// <summary>Сравнение хранимых значений атрибута с индексом aIndex (null меньше любого)</summary>
        public static int Compare(DMObject aObject1, DMObject aObject2, int aIndex)
        {
            object lValue1 = aObject1.GetSourceValue(aIndex, true);
            object lValue2 = aObject2.GetSourceValue(aIndex, true);
            // Null sorts first: (null, 5) gives -1, (5, null) gives 1 and both null give 0;
            // otherwise the first value's IComparable decides.
            if (lValue1 == null)
                return lValue2 == null ? 0 : -1;
            if (lValue2 == null)
                return 1;
            return ((IComparable)lValue1).CompareTo(lValue2);
        }

        /// <summary>Объект списка с тем же ключом (null, если ключ не задан или не заполнен)</summary>
        public DMObject FindWithSameKey()
        {
            // Without a key, or with any key attribute unset, no duplicate can be found.
            if (!Descriptor.IsKeyExists)
                return null;
            foreach (Kernel.Description.Attribute lAttr in Descriptor.Attributes)
                if (lAttr.PartOfKey && !ObjectValueIsNullException.HasValue(this, lAttr))
                    return null;
            // Linear scan of the whole list, skipping this object.
            foreach (DMObject lObject in List)
                if (lObject != this && HasSameKey(lObject))
                    return lObject;
            return null;
        }

        private bool HasSameKey(DMObject aObject)
        {
            // Key attributes must match by stored value and key links by linked ObjectID.
            foreach (Kernel.Description.Attribute lAttr in Descriptor.Attributes)
                if (lAttr.PartOfKey && Compare(this, aObject, lAttr.Index) != 0)
                    return false;
            foreach (RelationShip lRS in Descriptor.inRS)
                if (lRS.RoleType == eRoleType.Link && lRS.PartOfKey && GetLink(lRS).ObjectID != aObject.GetLink(lRS).ObjectID)
                    return false;
            return true;
        }

        /// <summary>Путь к объекту: коды связей и ID от списка верхнего уровня вниз</summary>
        public static string GetPathToObject(DMObject aObject)
        {
            // Each step is list code, a colon and the ID in invariant culture, joined by slashes
            // from the top: ID 3 in child list B of object 7 in list A gives A:7/B:3.
            string lPath = aObject.List.Descriptor.Code + ":" + aObject.ID.ToString(CultureInfo.InvariantCulture);
            return aObject.Owner == null ? lPath : GetPathToObject(aObject.Owner) + "/" + lPath;
        }

        public static DMObject FindObjectByPath(DataManager aDataManager, string aPath)
        {
            DMObject lObject = null;
            // The first step names a top-level list, later ones child lists of the previous
            // object; an ID not found ends with null, while a malformed ID makes long.Parse throw.
            foreach (string lStep in aPath.Split('/'))
            {
                string[] lParts = lStep.Split(':');
                DMObjectList lList = lObject == null ? aDataManager.GetObjects(lParts[0]) : lObject.Childs(lParts[0]);
                lObject = lList.GetObject(long.Parse(lParts[1], CultureInfo.InvariantCulture));
                if (lObject == null)
                    break;
            }
            return lObject;
        }

        public DMObject ObjectByPath(string aPath)
        {
            return FindObjectByPath(DataManager, aPath);
        }

        public override string ToString()
        {
            Kernel.Description.Attribute lName;
            // The display text is the Name attribute in the active unit system, or empty when the
            // entity has no Name attribute or its value is null.
            if (!Descriptor.Attributes.TryGetDescription("Name", out lName))
                return string.Empty;
            object lValue = GetValue(lName, false);
            return lValue == null ? string.Empty : lValue.ToString();
        }

        #endregion
    }
}

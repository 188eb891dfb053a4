using System;
using System.Collections;
using Kernel.Description;
using System.Data;
using System.Security.Permissions;
using System.ComponentModel;
using System.Collections.Generic;

namespace Kernel.Data
{
    /// <summary>
    /// класс объектов хранящихся в памяти. Объекты могут храниться как правило в двух местах - в источниках данных, (Связи CLED) 
    /// объекты храняться в памяти в поле fObjects
    /// </summary>
    public class DMObjectList : System.ComponentModel.IListSource, ITypedList, IList, IDataErrorInfo
    {
        /// <summary>
        /// Построение нового списка объектов
        /// </summary>
        /// <param name="aDatamanger">Менеджер данных</param>
        /// <param name="aOwner">Владелец списка</param>
        /// <param name="aDescriptor">Описатель связей между объектами</param>
        public DMObjectList(DataManager aDatamanger, DMObject aOwner, RelationShip aDescriptor)
            : base()
        {
            this.Owner = aOwner;
            this.DataManager = aDatamanger;
            this.Descriptor = aDescriptor;
        }

        #region IListSource

        public bool ContainsListCollection
        {
            get { return false; }
        }

        //получить не generic list
        public IList GetList()
        {
            return new ListSource(this);
        }
        #endregion

        /// <summary>
        /// Метод определяет каким образом должны читаться данные из источников
        /// </summary>
        public virtual void ReadData()
        {
            if (this.DataType == eDataType.DataSource)
            {
                this.DataManager.DataSource.ReadData(this);
                fObjects.TrimToSize();
                fObjects.Sort();
            }
            if (this.DataType == eDataType.DataSource && this.Descriptor.MandForEnt1 && fObjects.Count == 0)
            {
                //обязательный пустой список - создаем объект, не оставляя следов в протоколе изменений
                int modificationsCount = this.DataManager.Modifications.Count;
                bool groupStarted = this.DataManager.Modifications.BeginGroup();
                try
                {
                    New();
                }
                finally
                {
                    this.DataManager.Modifications.DeleteFrom(modificationsCount);
                    if (groupStarted)
                        this.DataManager.Modifications.EndGroup();
                }
            }
        }
        /// <summary>
        /// Отработать копирование значений атрибута
        /// </summary>
        protected object GroupCopyTo(object aData)
        {
            DMObjectList CopyList = (aData as object[])[0] as DMObjectList;
            bool lCopyChilds = (bool)(aData as object[])[1];

            Dictionary<DMObject, DMObject> lCorrespondenceTable = new Dictionary<DMObject, DMObject>();// Соответствие старых объектов новым. Используется при копировании объектов
            CopyValuesAndChilds(lCorrespondenceTable, CopyList, lCopyChilds);       //скопировать только значения и связи (не ID)
            //перемоделировать связи
            foreach (KeyValuePair<DMObject, DMObject> link in lCorrespondenceTable)
            {
                link.Key.CopyLinks(lCorrespondenceTable, link.Value);
            }
            lCorrespondenceTable.Clear();
            return null;
        }
        /// <summary>
        /// Создать экземпляр нового объекта
        /// </summary>
        /// <returns>Созданный обект</returns>
        public virtual DMObject New()
        {
            return New(-1);
        }
        /// <summary>
        /// Создать экземпляр объекта с заданным ID
        /// </summary>
        /// <param name="aID">ID создаваемого объекта</param>
        /// <returns></returns>        
        internal DMObject New(long aID)
        {
            #region вычислять коллекции разрешается!
            if (this.DataType == eDataType.Calculated)
            {
                if (!this.Calculating)
                    throw new ApplicationException(string.Format(Resource.err_fmt_TryCreateCalculatedObject, this.Descriptor.Entity_2.Name));
                DMObject Result = InitializeObject(); //проводим базовую инициализацию но не добавляем в протокол изменений
                Result.ID = DataManager.GetNextID(Result);
                return Result;
            }
            #endregion

            #region Запрет создания объекта
            if ((this.DataManager.DataAccessController != null) && (this.DataType == eDataType.DataSource))
            {
                string message = string.Empty;
                if (!this.DataManager.DataAccessController.CanCreateObject(this, out message))
                    throw new ObjectListCustomException(this, string.Format(Resource.err_Object_Creating_fmt, message));
            }
            #endregion

            #region проверка (только для ЭМ) легальности создания объекта (не выходит ли объект за ограничения)
            if ((this.Owner != null) && !this.DataManager.Copying)           //если копируетсмя объект то ничего не проверяем - он итак должен получиться идентичным оригиналу
            {
                this.Owner.ChildCreating(this); //Проверяем зависимости принадлежности с которыми работает владелец

                foreach (AttachedBusinessRule AttachedRule in this.Descriptor.Entity_2.AttachedBusinessRules)      //Проверяем универсальные бизнес правила для описания объекта
                    if (AttachedRule.IsCheckOn(CheckOnType.AddNew))
                        if (!AttachedRule.BusinessRule.GetRealisation().Check(AttachedRule.BusinessRule, this))
                            throw new ObjectListCustomException(this, AttachedRule.BusinessRule.GetRealisation().GetMessage(AttachedRule.BusinessRule, this));

                foreach (AttachedBusinessRule AttachedRule in this.Descriptor.AttachedBusinessRules)                //Проверяем бизнес правила для связи по которой идет размещение
                    if (AttachedRule.IsCheckOn(CheckOnType.AddNew))
                        if (!AttachedRule.BusinessRule.GetRealisation().Check(AttachedRule.BusinessRule, this))
                            throw new ObjectListCustomException(this, AttachedRule.BusinessRule.GetRealisation().GetMessage(AttachedRule.BusinessRule, this));
            }
            #endregion

            return this.DataManager.ExecuteActionAsGroup(new GroupEventHandler(GroupNew), aID) as DMObject;
        }

        /// <summary>
        /// Метод инициaлизизирует объекты - добавляет их в список (при необходимости)
        /// </summary>
        internal DMObject InitializeObject()
        {
            DMObject Result = this.Descriptor.Entity_2.NewInstance(this);
            fObjects.Add(Result);
            return Result;
        }
        /// <summary>
        /// Метод инициaлизизирует объекты - добавляет их в список (при необходимости) по заданному индексу
        /// </summary>
        internal DMObject InitializeObject(int aIndex)
        {
            DMObject Result = this.Descriptor.Entity_2.NewInstance(this);
            fObjects.Insert(aIndex, Result);
            return Result;
        }

        internal void UpDateIndexes()
        {
            for (int i = 0; i < Count; i++)
                this[i].SetValue(Descriptor.Entity_2.SortAttribute, i, true);
        }

        /// <summary>
        /// Отрабатывает размещение нового экземпляра объекта
        /// </summary>
        private object GroupNew(object aData)
        {
            DMObject Result = InitializeObject();
            if ((long)aData == -1)
                Result.ID = DataManager.GetNextID(Result);
            else
                Result.ID = (long)aData;

            if (Result.DataType != eDataType.Calculated)          //объекты вычисляются не создаются
                this.DataManager.Modifications.Add(new ObjectCreated(Result));
            if (!this.DataManager.Copying)       //если объект не копируется, то его заполняет система 
                //иначе копия будет заполнена когда произойдет копирование значений
                Result.FillNew();
            return Result;
        }

        #region Поиск и агрегирование

        /// <summary>
        /// Найти объект по ID
        /// </summary>
        /// <param name="aID">ID объекта</param>
        /// <param name="aIndex">индекс найденного объекта (-1 если не найден)</param>
        public DMObject GetObject(long aID, out int aIndex)
        {
            DMObject Result = null;
            aIndex = -1;
            for (int i = 0; i < fObjects.Count; i++)
            {
                if (aID == (fObjects[i] as DMObject).ID)
                {
                    Result = fObjects[i] as DMObject;
                    aIndex = i;
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// Найти объект по ID
        /// </summary>
        public DMObject GetObject(long aID)
        {
            int index;
            return GetObject(aID, out index);
        }

        /// <summary>
        /// Найти объект по метке начиная с заданного индекса
        /// </summary>
        public DMObject GetObject(object aTag, int aIndex)
        {
            for (int i = aIndex; i < Count; i++)
            {
                if (aTag == null)
                {
                    if (this[i].Tag == null)
                        return this[i];
                }
                else if (aTag.Equals(this[i].Tag))
                    return this[i];
            }
            return null;
        }

        /// <summary>
        /// Сумма значений атрибута по всем объектам
        /// </summary>
        public object Sum(string aCode, bool aSource)
        {
            object Result = null;
            for (int i = 0; i < Count; i++)
                Result = ValuesOperator.Sum(this[i].GetValue(aCode, aSource), Result);
            return Result;
        }

        /// <summary>
        /// Сумма значений атрибута по объектам в заданном диапазоне индексов
        /// </summary>
        public object Sum(string aCode, int aFrom, int aTo, bool aSource)
        {
            object Result = null;
            for (int i = aFrom; i <= aTo; i++)
                Result = ValuesOperator.Sum(this[i].GetValue(aCode, aSource), Result);
            return Result;
        }

        /// <summary>
        /// Сумма значений атрибута, при отсутствии значений возвращается aNullValue
        /// </summary>
        public object Sum(string aCode, bool aSource, object aNullValue)
        {
            object Result = Sum(aCode, aSource);
            if (Result == null)
                Result = aNullValue;
            return Result;
        }

        /// <summary>
        /// Среднее значение атрибута (null если значений нет)
        /// </summary>
        public double? Avg(string aCode, bool aSource)
        {
            double? sum = null;
            double? count = null;
            Kernel.Description.Attribute attr = Descriptor.Entity_2.Attributes[aCode];
            for (int i = 0; i < Count; i++)
            {
                double? value = (double?)this[i].GetValue(attr, aSource);
                if (value.HasValue)
                {
                    sum = (sum ?? 0) + value.Value;
                    count = (count ?? 0) + 1;
                }
            }
            if (!sum.HasValue || !count.HasValue)
                return null;
            return sum.Value / count.Value;
        }

        /// <summary>
        /// Максимальное значение атрибута (null если значений нет)
        /// </summary>
        public double? Max(string aCode, bool aSource)
        {
            Kernel.Description.Attribute attr = Descriptor.Entity_2.Attributes[aCode];
            double? Result = null;
            foreach (DMObject obj in this)
            {
                object value = obj.GetValue(attr, aSource);
                if (value != null)
                {
                    if (!Result.HasValue)
                        Result = (double)value;
                    else
                        Result = Math.Max(Result.Value, (double)value);
                }
            }
            return Result;
        }

        /// <summary>
        /// Сумма значений атрибута как double (пустые значения считаются нулем)
        /// </summary>
        public double SumDouble(string aCode, bool aSource)
        {
            double Result = 0;
            for (int i = 0; i < Count; i++)
                Result += this[i].GetDouble(aCode, aSource) ?? 0;
            return Result;
        }

        /// <summary>
        /// Сумма значений атрибута как double в заданной единице измерения
        /// </summary>
        public double SumDouble(string aCode, long aMUID)
        {
            double Result = 0;
            for (int i = 0; i < Count; i++)
                Result += this[i].GetDouble(aCode, aMUID) ?? 0;
            return Result;
        }

        /// <summary>
        /// Сумма значений атрибута как double по объектам в заданном диапазоне индексов
        /// </summary>
        public double SumDouble(string aCode, int aFrom, int aTo, bool aSource)
        {
            double Result = 0;
            for (int i = aFrom; i <= aTo; i++)
                Result += this[i].GetDouble(aCode, aSource) ?? 0;
            return Result;
        }

        /// <summary>
        /// Сумма исходных значений атрибута по объектам в заданном диапазоне индексов
        /// </summary>
        public virtual double SumDouble(string aCode, int aFrom, int aTo, bool aSource, bool aCatchError)
        {
            Kernel.Description.Attribute attr = Descriptor.Entity_2.Attributes[aCode];
            double Result = 0;
            for (int i = aFrom; i <= aTo; i++)
                Result += (double)this[i].GetSourceValue(attr.Index, aCatchError);
            if (!aSource)
                Result = (double)UnitSystem.GetValueInUS(this.DataManager.UnitSystem, attr, Result);
            return Result;
        }

        #endregion

        /// <summary>
        /// очистить коллекцию (удалить все объекты)
        /// </summary>
        public virtual void Clear()
        {
            if (DataType == eDataType.Calculated)
            {
                fObjects.Clear();
                return;
            }
            DataManager.ExecuteActionAsGroup(new GroupEventHandler(GroupClear), null, string.Format(Resource.cs_ClearList, Descriptor.Name));
        }
        /// <summary>
        /// очистить коллекцию (удалить все объекты)
        /// </summary>
        private object GroupClear(object aData)
        {
            while (Last != null)
                Last.Delete();
            return null;
        }

        /// <summary>
        /// Скопировать все значения из таблицы в таблицу
        /// </summary>
        /// <param name="aList">куда копируем</param>
        internal void CopyValuesAndChilds(Dictionary<DMObject, DMObject> aCorrespondenceTable, DMObjectList aList, bool aCopyChilds)
        {
            aList.Clear();                      //очищаем коллекцию куда будут вставлены данные
            foreach (DMObject From in this)
            {
                DMObject To = aList.New();
                if (this.Descriptor.Entity_2.SortType == eSortType.Index)               //Record_ID устанавливается автоматически успевай считать его как обычно заполненное поле
                    To.InternalSetValue(this.Descriptor.Entity_2.SortAttribute.vlIndex, To.CalculateSource(Descriptor.Entity_2.SortAttribute, aList.Count - 1));

                aCorrespondenceTable.Add(From, To);

                From.CopyValuesAndChilds(aCorrespondenceTable, To, aCopyChilds);
            }
        }

        /// <summary>
        /// копировать данные из текущей таблицы в переданную
        /// </summary>
        /// <param name="aList">что копируем</param>
        /// <param name="aChilds">копировать ли подчиненные объекты</param>
        public virtual void CopyTo(DMObjectList aList, bool aChilds)
        {
            bool curCopying = aList.DataManager.Copying;            //мы не управляем этим процессом - копируем если кто-то заказал нам это
            aList.DataManager.Copying = true;                         // объект тоже пишется - надо чтобы в него не вмешивались корректировщики
            try
            {
                aList.DataManager.ExecuteActionAsGroup(new GroupEventHandler(GroupCopyTo), new object[] { aList, aChilds });//перенесли в метод работы с транзакциями
            }
            finally
            {
                aList.DataManager.Copying = curCopying;
            }
        }

        #region Properties

        public DMObject Owner { get; private set; }
        public DataManager DataManager { get; private set; }
        public RelationShip Descriptor { get; private set; }

        /// <summary>
        /// доступ к объекту в таблице по индексу
        /// </summary>
        public DMObject this[int Index]
        {
            get 
            {
                return fObjects[Index] as DMObject;
            }
        }

        /// <summary>
        /// Количество объектов в таблице
        /// </summary>
        public int Count
        {
            get { return fObjects.Count; }
        }

        public DMObject First
        {
            get { return fObjects.Count != 0 ? fObjects[0] as DMObject : null; }
        }

        public DMObject Last
        {
            get { return fObjects.Count != 0 ? fObjects[Count - 1] as DMObject : null; }
        }

        public void Sort()
        {
            fObjects.Sort();
        }

        internal ArrayList fObjects = new ArrayList();// список объектов таблицы

        /// <summary>
        /// Признак того что объекты вычисляются представленные в данное коллекции вычисляются
        /// </summary>
        public virtual bool Calculating
        {
            get
            {
                if (this.Owner == null) return false;
                else return this.Owner.List.Calculating;
            }
            set
            {
                throw new Exception("Can't change Calculation property for stored list!");
            }
        }

        /// <summary>
        /// Список типов данных коллекции
        /// </summary>
        public eDataType DataType
        {
            get
            {
                if (Descriptor.DataType == eDataType.OwnerType) return Owner.DataType;

                DMObject lObject = Owner;
                while (lObject != null)
                {
                    if (lObject.List.Descriptor.DataType == eDataType.Calculated)
                        return eDataType.Calculated;
                    lObject = lObject.Owner;
                }

                if (Descriptor.DataType == eDataType.DataSource)
                {
                    lObject = Owner;
                    while (lObject != null)
                    {
                        if (lObject.List.Descriptor.DataType == eDataType.DataSource)
                            return eDataType.Stored;
                        lObject = lObject.Owner;
                    }
                }

                return Descriptor.DataType;
            }
        }
        /// <summary>
        /// Метод выполняет бизнес-правила определенного типа
        /// </summary>
        /// <param name="aType">тип проверки</param>
        public void Check(CheckOnType aType)
        {
            //Бизнес-правила в привязке к описанию связи по которой размещается данный объект
            foreach (AttachedBusinessRule r in Descriptor.AttachedBusinessRules)
                if ((r.CheckOn & aType) == aType)
                    r.BusinessRule.GetRealisation().Check(r.BusinessRule, this);
        }
        #endregion

        #region Implementation of ITypedList

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return Descriptor.Entity_2.PropertyCollection;
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return Descriptor.Code;
        }

        #endregion

        #region Implementation of IList
        public int Add(object value)
        {
            return GetList().Add(value);
        }
        public bool Contains(object value)
        {
            return GetList().Contains(value);
        }
        public int IndexOf(object value)
        {
            return GetList().IndexOf(value);
        }
        public void Insert(int index, object value)
        {
            GetList().Insert(index, value);
        }
        public bool IsFixedSize
        {
            get { return GetList().IsFixedSize; }
        }
        public bool IsReadOnly
        {
            get { return GetList().IsReadOnly; }
        }
        public void Remove(object value)
        {
            GetList().Remove(value);
        }
        public void RemoveAt(int index)
        {
            GetList().RemoveAt(index);
        }

        object IList.this[int index]
        {
            get
            {
                return GetList()[index];
            }
            set
            {
                GetList()[index] = value;
            }
        }
        #endregion

        #region Implementation of ICollection

        public void CopyTo(Array array, int index)
        {
            GetList().CopyTo(array, index);
        }

        public bool IsSynchronized
        {
            get { return GetList().IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return GetList().SyncRoot; }
        }

        #endregion

        #region Implementation of IEnumerable

        public IEnumerator GetEnumerator()
        {
            return GetList().GetEnumerator();
        }

        #endregion

        #region Implementation of IDataErrorInfo

        public virtual string Error
        {
            get
            {
                if (Descriptor.MandForEnt1)
                {
                    if (Count == 0)
                        return Resource.ListCantBeEmpty;
                }

                //Бизнес-правила в привязке к описанию связи по которой размещается данный объект
                foreach (AttachedBusinessRule r in Descriptor.AttachedBusinessRules)
                    if (((r.CheckOn & CheckOnType.Check) == CheckOnType.Check) && (r.BusinessRule.GetRealisation().Check(r.BusinessRule, this) == false))
                        return r.BusinessRule.GetRealisation().GetMessage(r.BusinessRule, this);

                return string.Empty;
            }
        }

        public string this[string columnName]
        {
            get { return string.Empty; }
        }
        #endregion

        #region Структура ListSource

        public struct ListSource : IList, ITypedList
        {
            public DMObjectList List;

            public ListSource(DMObjectList aList)
            {
                List = aList;
            }

            #region IList Members

            public bool IsFixedSize
            {
                get { return List.Descriptor.DataType == eDataType.Calculated; }
            }

            public bool IsReadOnly
            {
                get { return List.Descriptor.DataType == eDataType.Calculated; }
            }

            public object this[int index]
            {
                get
                {
                    return List[index];
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public int Add(object value)
            {
                value = List.New();
                return List.fObjects.IndexOf(value);
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(object value)
            {
                return List.fObjects.Contains(value);
            }

            public int IndexOf(object value)
            {
                return List.fObjects.IndexOf(value);
            }

            public void Insert(int index, object value)
            {
                List.fObjects.Insert(index, value);
            }

            public void Remove(object value)
            {
                (value as DMObject).Delete();
            }

            public void RemoveAt(int index)
            {
                List[index].Delete();
            }

            #endregion

            #region ICollection Members

            public int Count
            {
                get { return List.fObjects.Count; }
            }

            public bool IsSynchronized
            {
                get { return List.fObjects.IsSynchronized; }
            }

            public object SyncRoot
            {
                get { return List.fObjects.SyncRoot; }
            }

            public void CopyTo(Array array, int index)
            {
                List.fObjects.CopyTo(array, index);
            }

            #endregion

            #region IEnumerable Members

            public IEnumerator GetEnumerator()
            {
                return List.fObjects.GetEnumerator();
            }

            #endregion

            #region ITypedList Members

            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
            {
                return List.GetItemProperties(listAccessors);
            }

            public string GetListName(PropertyDescriptor[] listAccessors)
            {
                return List.GetListName(listAccessors);
            }

            #endregion
        }
        #endregion

    }
}

using System;
using Kernel.Description;

namespace Kernel.Data
{
    /// <summary>
    /// Исключения возникающие вычислении списков (ошибка излагается как внутреннее исключение) осуществляется транспортировка ошибки
    /// </summary>
    public class CalcObjectListException : ApplicationException
    {
        /// <summary>
        /// создать сообщение об ошибке вычисления данных списка объектов
        /// </summary>
        public CalcObjectListException(DMCalcObjectList aList, Exception aInnerException)
            : base(string.Empty, aInnerException)
        {
            List = aList;
        }
        /// <summary>
        /// список которых мы вычисляли
        /// </summary>
        public DMCalcObjectList List { get; private set; }
        /// <summary>
        /// сообщени об ошибке
        /// </summary>
        public override string Message
        {
            get
            {
                return string.Format(Resource.err_fmt_CalcObjectList, List.Descriptor.Name);
            }
        }
    }
    /// <summary>
    /// класс вычисляемых списков объектов. Формируется каждый раз при использовании, количество объектов которых определено определяемое запросом
    /// вся суть в том что данные начинают браться (вычисляться) только по обращению к списку или по факту загрузки
    /// загрузка (вычисление) объектов производится методом ReadData через вызов функции вычисляющей данные
    /// </summary>
    public class DMCalcObjectList : DMObjectList
    {
        /// <summary>
        /// Конструктор вычисляемого списка создает сам список объектов для чего использует внутренние функции класса DMList
        /// </summary>
        public DMCalcObjectList(DataManager aDatamanger, DMObject aOwner, RelationShip aDescriptor)
            : base(aDatamanger, aOwner, aDescriptor)
        {
        }

        private bool calculating = false;
        private int fCalcTime = -1;
        private bool autoRefresh = true;
        /// <summary>
        /// Ошибка возникшая при вычислении списка (null нет ошибки)
        /// </summary>
        public Exception Exception { get; protected set; }

        #region вычисление списка

        public override void Clear()
        {
            fObjects.Clear();
        }

        /// <summary>
        /// Вызывает метод вычисляющий данные
        /// </summary>
        protected virtual void InternalCalculate()
        {
        }

        /// <summary>
        /// необходимо ли пересчитывать данные списка
        /// </summary>
        protected virtual bool Recalculate()
        {
            return (CalcTime < DataManager.LastModification) && AutoRefresh; //вычисляем если данные изменились и авторефреш установлен
        }

        /// <summary>
        /// метод отработки режима ленивой загрузки или загрузки по требованию
        /// </summary>
        public override void ReadData()
        {
            if (Recalculate())
                try
                {
                    Calculate();
                }
                catch (CalcObjectListException x)
                {
                    Exception = x;
                }
        }
        /// <summary>
        /// вычислить данные (не отрабатывается режим ленивой загрузки или загрузки по требованию)
        /// </summary>
        public void Calculate()
        {
            if (calculating) return;
            calculating = true;
            Exception = null;
            try
            {
                if (ClearOld)
                    Clear();
                InternalCalculate();
            }
            catch (ApplicationException x)
            {
                throw new CalcObjectListException(this, x);
            }
            finally
            {
                calculating = false;
                fCalcTime = DataManager.LastModification;
            }
        }

        /// <summary>
        /// Признак автообновления данных списка
        /// </summary>
        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set
            {
                if (autoRefresh == value) return;
                autoRefresh = value;
                if (autoRefresh) ReadData();
            }
        }

        /// <summary>
        /// Свойство в котором содержится число изменений
        /// </summary>
        public int CalcTime
        {
            get { return fCalcTime; }
        }

        /// <summary>
        /// Признак того что объекты вычисляются, представленные в данной коллекции вычисляются
        /// </summary>
        public override bool Calculating
        {
            get
            {
                return calculating;
            }
            set
            {
                calculating = value;
            }
        }
        #endregion

        #region Размещение нового объекта
        /// <summary>
        /// Создать экземпляр объекта в коллекции (будь-то коллекция вычисляемая или хранимая)
        /// </summary>
        /// <returns>созданный объект</returns>
        public override DMObject New()
        {
            if (!Calculating) //запрещено создавать объекты в этом списке
                throw new ApplicationException(string.Format(Resource.err_fmt_TryCreateCalculatedObject, Descriptor.Entity_2.Name));
            DMObject Result = InitializeObject(); //проводим базовую инициализацию но не добавляем в протокол изменений
            Result.ID = DataManager.GetNextID(Result);
            return Result;
        }

        public DMObject New(int aIndex) //проводим базовую инициализацию но не добавляем в протокол изменений
        {
            if (!Calculating) //запрещено создавать объекты в этом списке
                throw new ApplicationException(string.Format(Resource.err_fmt_TryCreateCalculatedObject, Descriptor.Entity_2.Name));
            DMObject Result = InitializeObject(aIndex);
            Result.ID = DataManager.GetNextID(Result);
            return Result;
        }

        #endregion

        /// <summary>
        /// Признак необходимости очищать старые данные. По умолчанию данные очищаются
        /// </summary>
        public virtual bool ClearOld
        {
            get { return true; }
        }
        /// <summary>
        /// Очистить список начиная с заданного индекса (и до конца)
        /// </summary>
        public void Clear(int aIndex)
        {
            if (!Calculating) //запрещено удалять объекты в этом списке
                throw new ObjectListCustomException(this, Resource.err_TryDeleteCalcObject);
            if ((aIndex < 0) || (aIndex >= Count)) throw new IndexOutOfRangeException();
            fObjects.RemoveRange(aIndex, fObjects.Count - aIndex);
        }
        #region IDataErrorInfo

        public override string Error
        {
            get
            {
                string Result = Exception != null ? Exception.InnerException.Message : string.Empty;
                if (Result == string.Empty)
                    Result = base.Error;
                return Result;
            }
        }
        #endregion

        public override double SumDouble(string aCode, int aFrom, int aTo, bool aSource, bool aCatchError)
        {
            if (!aCatchError && Exception != null)
                throw (Exception.InnerException == null ? Exception : Exception.InnerException);

            return base.SumDouble(aCode, aFrom, aTo, aSource, aCatchError);
        }
    }
}

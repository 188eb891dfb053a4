using System;
using Kernel.Description;
using System.Globalization;

namespace Kernel.Data
{
    /// <summary>
    /// Связь со списком доменов
    /// </summary>
    [RealisationOf("Domain_Measure")]
    public class lnkDomainMeasure : DMLink
    {
        public lnkDomainMeasure(DMObject aOwner, RelationShip aDescriptor)
            : base(aOwner, aDescriptor)
        {
        }

        public override DMObjectList GetList()
        {
            return Owner.DataManager.Measures;
        }
    }

    /// <summary>
    /// Домен - что-то безразмерное (количество людей деревьев, забитое количество скота, раненые воробьи ...)
    /// </summary>
    [RealisationOf("Domain")]
    public class Domain : DMObject
    {
        public Domain(DMObjectList aList)
            : base(aList)
        {
        }

        /// <summary>
        /// Единица измерения которая дает размеренный смысл домену
        /// </summary>
        public Measure Measure
        {
            get { return (Measure)GetLinkedObject(0); }
        }

        /// <summary>
        /// Базовая единица измерения
        /// </summary>
        public MeasureUnit BaseMU
        {
            get { return (MeasureUnit)GetLinkedObject(1); }
        }

        /// <summary>
        /// дескриптор на странице описания
        /// </summary>
        private int domainIndex = -1;
        public Kernel.Description.Domain _Domain
        {
            get
            {
                if ((domainIndex == -1)                      //индекс не был установлен
                    || (domainIndex >= DataManager.DataModel.Domains.Count) //индекс выходит за количество доменов
                    || (ID != DataManager.DataModel.Domains[domainIndex].ID)) //не совпадает ID домена с описанным в индексе
                {
                    domainIndex = -1;
                    for (int i = 0; i < DataManager.DataModel.Domains.Count; i++)
                    {
                        if (DataManager.DataModel.Domains[i].ID == ID)
                        {
                            domainIndex = i;
                            break;
                        }
                    }
                }
                if (domainIndex != -1) // описание найдено
                    return DataManager.DataModel.Domains[domainIndex];
                else
                    return null;
            }
        }

        /// <summary>
        /// Преобразовать содержимое значения для вывода на экран пользователю (с учетом точности вывода значений домена)
        /// </summary>
        /// <param name="aDomainId">Домен</param>
        /// <param name="aSystem">система измерений</param>
        /// <param name="aValue">значение</param>
        /// <returns>строковое представление</returns>
        public static string GetAsString(long aDomainId, UnitSystem aSystem, double aValue)
        {
            return aValue.ToString("n" + aSystem.GetDomainInUS(aDomainId).Decimals, CultureInfo.CurrentCulture);
        }
    }
    /// <summary>
    /// Заполнение DMObjectList - запрос Domain Unit System
    /// </summary>
    [RealisationOf("DUS_Domain")]
    public class DUSDomain : DMLink
    {
        public DUSDomain(DMObject aOwner, RelationShip aDescriptor)
            : base(aOwner, aDescriptor)
        {
        }
        protected override DMObject GetObject()
        {
            if (fObjectID == -1) return null;
            return Owner.DataManager.Domains[Owner.DataManager.GetDomainIndex(fObjectID)];
        }
    }

    /// <summary>
    /// Заполнение DMObjectList - запрос MU своей Unit System
    /// </summary>
    [RealisationOf("DUS_MU")]
    public class DUSMUnit : DMLink
    {
        public DUSMUnit(DMObject aOwner, RelationShip aDescriptor)
            : base(aOwner, aDescriptor)
        {
        }
        public override DMObjectList GetList()
        {
            if ((Owner as DomainInUS).Domain != null && (Owner as DomainInUS).Domain.Measure != null)
                return (Owner as DomainInUS).Domain.Measure.MeasureUnits;
            else
                return null;
        }
    }

    /// <summary>
    /// Домен НС - Единица измерения НС
    /// </summary>
    [RealisationOf("DomainInUS")]
    public class DomainInUS : DMObject
    {
        public DomainInUS(DMObjectList aList)
            : base(aList)
        {
        }

        public Domain Domain
        {
            get { return (Domain)GetLink(0).Object; }
            set { GetLink(0).Object = value; }
        }
        public long DomainID
        {
            get { return GetLink(0).ObjectID; }
        }
        public MeasureUnit MeasureUnit
        {
            get { return (MeasureUnit)GetLink(1).Object; }
            set { GetLink(1).Object = value; }
        }
        public int Decimals
        {
            get
            {
                return (short)GetValue(0);
            }
        }

        /// <summary>
        /// Универсальный метод сравнения (необходим для правильной сортировки списка)
        /// </summary>
        /// <param name="other">объект с которым сравниваем</param>
        /// <returns>индекс</returns>
        public override int CompareTo(object other)
        {
            return DomainID.CompareTo((other as DomainInUS).DomainID);
        }

        public override string ToString()
        {
            if (Domain != null)
                return Domain.ToString();
            else
                return base.ToString();
        }
    }

    /// <summary>
    /// Заполнение указателя - Единицы измерения (измерений) НС в которой есть значение Domain, ищем базовую ЕИ
    /// </summary>
    [RealisationOf("Measure_Base")]
    public class lnkBaseMeasure : DMLink
    {
        public lnkBaseMeasure(DMObject aOwner, RelationShip aDescriptor)
            : base(aOwner, aDescriptor)
        {
        }

        /// <summary>
        /// Базового значения вообще говоря может и не быть (запросы Measure_Obj)
        /// </summary>
        protected override DMObject GetObject()
        {
            //ищем имя в коллекции
            DMObjectList L = (Owner as Measure).MeasureUnits;
            for (int i = 0; i < L.Count; i++)
                if ((L[i] as MeasureUnit).Base)
                    return L[i];
            return null;
        }
    }

    /// <summary>
    /// Единица измерения - пространство-время-сила
    /// </summary>
    [RealisationOf("Measure")]
    public class Measure : DMObject
    {
        public Measure(DMObjectList aList)
            : base(aList)
        {
        }

        /// <summary>
        /// какая размер у величины (метры от жопы до шеи) сантиметры - морские мили - фурлоги..
        /// </summary>
        public object Name
        {
            get { return GetValue(0); }
        }


        /// <summary>
        /// Единица измерения - какая-то, которую можно пересчитать в базовую ЕИ (которая от  0 до  +  бесконечности)
        /// </summary>
        public DMObjectList MeasureUnits
        {
            get { return Childs(1); }
        }
    }

    /// <summary>
    /// Конкретная единица измерения (метр, км, фут)
    /// </summary>
    [RealisationOf("MeasureUnit")]
    public class MeasureUnit : DMObject
    {
        public object GetFullName()
        {
            return string.Format("{0} ({1})", Name, Abbreviaty);
        }
        public MeasureUnit(DMObjectList aList)
            : base(aList)
        {
        }

        /// <summary>
        /// имя
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(0); }
        }
        /// <summary>
        /// сокращение
        /// </summary>
        public string Abbreviaty
        {
            get { return (string)GetValue(1); }
        }
        /// <summary>
        /// коэффициент A (Changes - include domain kind) преобразований
        /// </summary>
        public double A
        {
            get { return (double)GetValue(2); }
        }
        /// <summary>
        /// коэффициент B (Changes - include domain kind) преобразований
        /// </summary>
        public double B
        {
            get { return (double)GetValue(3); }
        }
        /// <summary>
        /// коэффициент C (Changes - include domain kind) преобразований
        /// </summary>
        public double C
        {
            get { return (double)GetValue(4); }
        }
        /// <summary>
        /// коэффициент D (Changes - include domain kind) преобразований
        /// </summary>
        public double D
        {
            get { return (double)GetValue(5); }
        }
        /// <summary>
        /// Признак того что эта единица измерения величины является базовой
        /// </summary>
        public bool Base
        {
            get
            {
                if (GetValue("Base", false) == null)
                    return false;
                else
                    return (bool)GetValue("Base", false);
            }
        }
        /// <summary>
        /// Конвертировать из единицы измерения в базовую, например - дюймы в метры
        /// </summary>
        public double ToBase(double aValue)
        {
            double x = C + D * aValue;
            if (x == 0)
                throw new ObjectCustomException(this, "Incorrect coefficients. Can not perform the conversion");
            else
                return (A + B * aValue) / x;
        }

        /// <summary>
        /// Конвертировать из базовой в единицы измерения из базовой в единицы измерения, например - метры в дюймы
        /// </summary>
        public double FromBase(double aValue)
        {
            double x = -B + D * aValue;
            if (x == 0)
                throw new ObjectCustomException(this, "Incorrect coefficients. Can not perform the conversion");
            else
                return (A - C * aValue) / x;
        }

    }
}

namespace Kernel.Description
{
    #region eDataType
    /// <summary>Вид хранимых данных.</summary>
    public enum eDataType
    {
        /// <summary>Хранимые данные.</summary>
        Stored,
        /// <summary>Источник данных.</summary>
        DataSource,
        /// <summary>Расчитанное значение.</summary>
        Calculated,
        /// <summary>Признак типа в владельце.</summary>
        OwnerType
    }
    #endregion eDataType
}

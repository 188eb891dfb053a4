namespace Kernel.Description
{
    #region CheckTypes
    /// <summary>Список проверок границ свойств объектов.</summary>
    public enum CheckTypes
    {
        /// <summary>В библиотеке.</summary>
        Bounds,
        /// <summary>В файле-списке.</summary>
        Custom,
    }
    #endregion CheckTypes
}

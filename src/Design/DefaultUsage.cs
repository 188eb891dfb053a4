namespace Kernel.Design
{
    #region DefaultUsage
    /// <summary>
    /// Варианты использования вычисляемого значения.
    /// </summary>
    public enum DefaultUsage
    {
        /// <summary>
        /// В качестве ключевого значения.
        /// </summary>
        Key,
        /// <summary>
        /// В качестве значения.
        /// </summary>
        Value
    }
    #endregion DefaultUsage
}

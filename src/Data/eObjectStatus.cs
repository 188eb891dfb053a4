namespace Kernel.Data
{
    #region eObjectStatus
    /// <summary>Состояние объекта.</summary>
    public enum eObjectStatus
    {
        /// <summary>Новый объект.</summary>
        New,
        /// <summary>Измененный объект.</summary>
        Changed,
        /// <summary>Сохраненный объект.</summary>
        Saved,
        /// <summary>Удаленный объект.</summary>
        Deleted,
        /// <summary>Неизвестное состояние.</summary>
        UnKnown
    }
    #endregion eObjectStatus
}

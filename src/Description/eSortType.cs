using System;

namespace Kernel.Description
{
    #region eSortType
    /// <summary>Вид сортировки.</summary>
    public enum eSortType
    {
        /// <summary>Отсутствует.</summary>
        None,
        /// <summary>Сортировать.</summary>
        Sort,
        /// <summary>Оптимизировать.</summary>
        Index
    }
    #endregion eSortType
}

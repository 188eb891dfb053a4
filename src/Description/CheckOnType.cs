using System;

namespace Kernel.Description
{
    #region CheckOnType
    /// <summary>Набор состояний при которых вызывается проверка данных.</summary>
    [Flags]
    public enum CheckOnType
    {
        /// <summary>Проверка.</summary>
        Check = 1,
        /// <summary>Изменение.</summary>
        Change = 2,
        /// <summary>Изменение в дочернем объекте.</summary>
        ChildChange = 4,
        /// <summary>Проверка дочернего объекта.</summary>
        ChildCheck = 8,
        /// <summary>Added new object.</summary>
        AddNew = 16,
        /// <summary>Deleted object.</summary>
        Delete = 32
    }
    #endregion CheckOnType
}

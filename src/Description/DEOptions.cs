using System;
using System.ComponentModel;

namespace Kernel.Description
{
    #region DEOptions
    /// <summary>Параметры отображения и редактирования поля в компоненте отображения сущности.</summary>
    [Flags]
    public enum DEOptions
    {
        /// <summary> Пусто.</summary>
        None = 0,
        /// <summary> Обязательное поле для заполнения.</summary>
        Mandatory = 1,
        /// <summary> Редактирование только с использованием значений справочника.</summary>
        Replacement = 2
    }
    #endregion DEOptions
}

using System;

namespace Kernel.Action
{
    /// <summary>Набор кнопок экшена.</summary>
    public enum ActionDialogButton
    {
        /// <summary>нет.</summary> 
        None,
        /// <summary>ОК.</summary> 
        OK,
        /// <summary>ОК и Отмена.</summary> 
        OKCancel,
        /// <summary>Да, Нет, Отмена.</summary> 
        YesNoCancel,
        /// <summary>Да, Нет.</summary> 
        YesNo
    }

    /// <summary>Результат диалога Экшена.</summary>
    public enum ActionDialogResult
    {
        /// <summary>нет.</summary> 
        None,
        /// <summary>ОК.</summary> 
        OK,
        /// <summary>Отмена.</summary>
        Cancel,
        /// <summary>Да.</summary> 
        Yes,
        /// <summary>Нет.</summary> 
        No
    }


    /// <summary>Вызывается при нажатии на одну из кнопок</summary>
    public delegate bool OnButtonClick(ActionDialogResult aButton);
}

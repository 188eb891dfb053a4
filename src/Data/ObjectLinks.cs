using System;
using Kernel.Description;

namespace Kernel.Data
{
    #region IChildAttributeBR
    /// <summary>
    /// Интерфейс работы с правилами проверки целостности атрибутов дочерних объектов.
    /// </summary>
    public interface IChildAttributeBR
    {
        /// <summary>
        /// Проверка применимости правила для данного атрибута.
        /// </summary>
        /// <param name="aObject">Объект</param>
        /// <param name="aChild">Дочерний объект</param>
        /// <param name="aAttribute">Атрибут.</param>
        /// <returns><c>true</c> - правило может быть применено, иначе <c>false</c>.</returns>
        bool IsApplicable(DMObject aObject, DMObject aChild, Kernel.Description.Attribute aAttribute);
        /// <summary>Проверить правило.</summary>
        /// <param name="aObject">Объекта</param>
        /// <param name="aChild">Дочерний объект.</param>
        /// <param name="aAttribute">Атрибут.</param>
        /// <returns><c>true</c> - проверка прошла успешно, <c>false</c> - нарушение целостности данных.</returns>
        bool Check(DMObject aObject, DMObject aChild, Kernel.Description.Attribute aAttribute);
        /// <summary>Получения сообщения о неудачной проверке атрибута дочернего объекта.</summary>
        /// <param name="aBR">Вариант проверки</param>
        /// <param name="aObject">Родительский объект.</param>
        /// <param name="aChild">Дочерний объект.</param>
        /// <param name="aAttribute">Атрибут дочернего объекта.</param>
        /// <returns>Сообщение о нарушении целостности данных.</returns>
        string GetMessage(BusinessRule aBR, DMObject aObject, DMObject aChild, Kernel.Description.Attribute aAttribute);
    }
    #endregion IChildAttributeBR

    #region LinkChangedEventHandler
    /// <summary>
    /// Делегат для события изменения связей между объектами.
    /// </summary>
    public delegate void LinkChangedEventHandler(
        object sender,
        LinkChangedEventArgs e);
    #endregion LinkChangedEventHandler
}

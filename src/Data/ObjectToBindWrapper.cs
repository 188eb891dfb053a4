#region Using directives

using System;
using System.ComponentModel;
using Kernel.Description;
using Kernel.Data;

#endregion Using directives

namespace Kernel.Data
{
    #region IAttributeBR
    /// <summary>
    /// Интерфейс работы с правиломи проверки целостности аттрибутов.
    /// Каждый класс производный от IAttributeBR, должен содержать конструктор параметры которого аналогичны конструктору IAttributeBR.
    /// </summary>
    public interface IAttributeBR
    {
        /// <summary>
        /// Проверка корректности задания атрибута.
        /// </summary>
        /// <param name="aObject">Объект.</param>
        /// <param name="aAttribute">Атрибут.</param>
        /// <returns><c>true</c> - атрибут задан корректно, иначе <c>false</c>.</returns>
        bool Check(DMObject aObject, Kernel.Description.Attribute aAttribute);
    }
    #endregion IAttributeBR

    #region IAttributeChangingBR
    /// <summary>
    /// Интерфейс работы c правилами проверки целостности аттрибутов до того как они будут установлены.
    /// </summary>
    public interface IAttributeChangingBR
    {
        /// <summary>Проверить перед изменением значения атрибута с текущего на новое.</summary>
        /// <param name="aObject">Объект.</param>
        /// <param name="aAttribute">Атрибута.</param>
        /// <param name="aNewValue">Новое значение атрибута aAttribute для объекта aObject.</param>
        /// <returns><c>true</c> - установка разрешена.</returns>
        bool Check(DMObject aObject, Kernel.Description.Attribute aAttribute, object aNewValue);
    }
    #endregion IAttributeChangingBR

    #region ICalculate
    /// <summary>
    /// Интерфейс вычисляемого атрибута или ссылки. 
    /// </summary>
    public interface ICalculate
    {
        /// <summary>
        /// Вычислить новое или обновить имеющее значение.
        /// </summary>
        void Execute();
    }
    #endregion ICalculate

    #region ObjectChangedEventHandler
    /// <summary>
    /// Делегат для события изменения объекта.
    /// </summary>
    public delegate void ObjectChangedEventHandler(
        object sender,
        ObjectChangedEventArgs e);
    #endregion ObjectChangedEventHandler

    #region DataChangedEventHandler
    /// <summary>
    /// DataChangedEventHandler.
    /// </summary>
    /// <param name="aModification">Информация об изменении.</param>
    public delegate void DataChangedEventHandler(CustomModification aModification);
    #endregion DataChangedEventHandler
}

using System;
using System.Collections.Generic;
using Kernel.Description;
using Kernel.Data.Exchange;

namespace Kernel.Data.Exchange
{
    #region Action
    /// <summary>
    /// Список действий для формирования связанных заявок.
    /// </summary>
    public enum Action
    {
        /// <summary>Without creation new objects.</summary>
        Export,
        /// <summary>With creation new objects.</summary>
        Import
    }
    #endregion Action

    /// <summary>
    /// ObjectExported.
    /// </summary>
    /// <param name="aObject">Объект.</param>
    /// <param name="aProgress">Прогресс.</param>
    /// <param name="aContinue">Если true - то прервать выполнение.</param>
    public delegate void ObjectExported(DMObject aObject, int aProgress, ref bool aContinue);

    #region MatchingResult
    /// <summary>
    /// Результат сравнения.
    /// </summary>
    public enum MatchingResult
    {
        /// <summary>
        /// Объекты совпадают по указанным атрибутам и можно присвоить.
        /// </summary>
        Yes,
        /// <summary>
        /// Объекты не совпадают по указанным атрибутам и нельзя присваивать.
        /// </summary>
        No,
        /// <summary>
        /// Объекты совпадают но присваивать нельзя.
        /// </summary>
        Exact
    }
    #endregion MatchingResult

    #region ICustomMatching
    /// <summary>
    /// Интерфейс ручного (индивидуального) сравнения объектов.
    /// </summary>
    public interface ICustomMatching
    {
        /// <summary>
        /// Описание процедуры сравнения объектов.
        /// </summary>
        /// <param name="aObject">Объект для проверки.</param>
        /// <param name="aImport">Объект импорта.</param>
        /// <returns>Результат сравнения.</returns>
        MatchingResult CanBeMatched(DMObject aObject, Import aImport);
    }
    #endregion ICustomMatching

    #region IImportHandler
    /// <summary>
    /// Интерфейс работы обработчика импорта.
    /// </summary>
    public interface IImportHandler
    {
        /// <summary>
        /// Provide some actions after object has been imported.
        /// </summary>
        /// <param name="aObject">Object for processing</param>
        /// <param name="aProgress">Progress of import</param>
        /// <param name="aContinue">Continue param.</param>
        void OnObjectImported(DMObject aObject, int aProgress, ref bool aContinue);

        /// <summary>
        /// Provide some actions before matching of objects has been started.
        /// Return matched object from the list or null for nothing matched.
        /// </summary>
        /// <param name="aObject">Object for matching.</param>
        /// <param name="aVariants">List of variants for matching.</param>
        /// <param name="aImport">Import which will call matching procedure.</param>
        /// <param name="aContinue">Continue param.</param>
        DMObject MatchObject(DMObject aObject, List<DMObject> aVariants, Import aImport, ref bool aContinue);
    }
    #endregion IImportHandler

    #region State
    /// <summary>
    /// Результат процесса ImportExport.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// Выполненный процесс.
        /// </summary>
        Complited,
        /// <summary>
        /// Прерванный процесс.
        /// </summary>
        Aborted,
        /// <summary>
        /// Процесс прерван с ошибкой.
        /// </summary>
        Error
    }
    #endregion State
}

using System;

namespace Kernel.Action
{
    #region IProgressProcess
    /// <summary>
    /// Процесс с поддержкой прогресса.
    /// </summary>
    public interface IProgressProcess
    {
        /// <summary>
        /// Запуск.
        /// </summary>
        /// <param name="aOnProgress">Делегат для информирования о ходе исполнения.</param>
        /// <returns>Успешное завершение процесса, в случае когда <c>false</c> возможан откат<c>(Rollback())</c> действий.</returns>
        bool Run(OnProgressEvent aOnProgress);
        /// <summary>
        /// Описание.
        /// </summary>
        string Description { get; }
    }
    #endregion IProgressProcess

    #region IProgressProcessController
    /// <summary>
    /// Интерфейс контроллера поддержки прогресса выполнения процесса, рекомендуемым видом реализации контроллера являеться - ProgressDialog.
    /// </summary>
    public interface IProgressProcessController
    {
        /// <summary>
        /// Провести запуск временного процесса и отражения хода его выполнения в контроллере.
        /// </summary>
        /// <param name="aProcess">Временный процесс</param>
        /// <returns>Результат выполнения процесса <paramref name="aProcess"/>.</returns>
        bool Run(IProgressProcess aProcess);
    }
    #endregion IProgressProcessController

    #region IActionController
    /// <summary>
    /// Интерфейс контроллера, выполняющего процесс, а также обеспечивает выполнение других действий в процессе работы экшена (например выдачи запроса пользователю).
    /// </summary>
    public interface IActionController : IProgressProcessController
    {
        /// <summary>
        /// Запросить подтверждение для продолжения.
        /// </summary>
        /// <param name="aMessage">Текст сообщения.</param>
        /// <returns><c>true</c> - продолжить, <c>false</c> - прервать.</returns>
        bool ConfirmToContinue(string aMessage);
    }
    #endregion IActionController
}

namespace Kernel.Data
{
    #region UpdateCommandExecutedEventHandler
    /// <summary>
    /// Делегат для обработки события исполнения команд изменения/добавления/удаления изменений.
    /// </summary>
    public delegate void UpdateCommandExecutedEventHandler(
        object sender,
        UpdateCommandExecutedEventArgs e);
    #endregion UpdateCommandExecutedEventHandler
}

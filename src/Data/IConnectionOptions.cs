namespace Kernel.Data
{
    #region IConnectionOptions
    /// <summary>
    /// Интерфейс редактора параметров соединения с базой данных.
    /// </summary>
    public interface IConnectionOptions
    {
        /// <summary>Получить параметры из провайдера.</summary>
        /// <param name="Provider">Провайдер.</param>
        void GetData(CustomProvider Provider);
        /// <summary>Передать параметры в провайдер.</summary>
        /// <param name="Provider">Провайдер.</param>
        void SetData(CustomProvider Provider);
        /// <summary>Установить фокус ввода.</summary>
        void SetFocus();
    }
    #endregion IConnectionOptions
}

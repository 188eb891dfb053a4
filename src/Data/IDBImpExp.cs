using Kernel.Description;

namespace Kernel.Data
{
    #region IDBImpExp
    /// <summary>
    /// Интерфейс обмена данными.
    /// </summary>
    public interface IDBImpExp
    {
        /// <summary>Экспорт данных.</summary>
        /// <param name="settings">Данные для соединения с базой данных.</param>
        void Exp(string settings);
        /// <summary>Импорт данных.</summary>
        /// <param name="settings">Данные для соединения с базой данных.</param>
        void Imp(string settings);
    }
    #endregion IDBImpExp
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Kernel.Description
{
    #region IDescriptionList
    /// <summary>Интерфейс для коллекции описаний элементов модели данных.</summary> 
    public interface IDescriptionList
    {
        /// <summary>Добавление нового описания.</summary> 
        /// <param name="aItem">Элемент для добавления.</param>
        void Add(CustomDescription aItem);

        /// <summary>Удаление описания из библиотеки описаний.</summary> 
        /// <param name="aItem">Элемент для удаления.</param>
        void Remove(CustomDescription aItem);

        /// <summary>Проверка наличия описания в библиотеке описаний.</summary> 
        /// <param name="aKey">Имя элемента для проверки.</param> 
        bool Contains(string aKey);
    }
    #endregion IDescriptionList

    #region DescriptionsList
    /// <summary> 
    ///     Класс библиотеки описаний.  
    ///     Предоставляет индексы для фиксированных полей элементов описаний. 
    ///     Библиотека поддерживает  дополнительные  индексированные  поля класса CustomDescription. 
    ///     Если все рассматриваемые DescriptionsList содержат БРИ, то более целесообразным БРИ, 
    ///     и видом индексированного поля может быть имя класса  БРИ.
    /// </summary>
    /// <typeparam name="DescOf">Класс описания.</typeparam>
    public class DescriptionsList<DescOf> :
        KeyedCollection<string, DescOf>, IDescriptionList
        where DescOf : CustomDescription
    {
        /// <summary>Получить ключ элемента библиотеки описаний.</summary>
        /// <param name="item">Описание.</param>
        /// <returns>Код описания.</returns>
        protected override string GetKeyForItem(DescOf item)
        {
            return item.Code;
        }

        /// <summary>Возвращает описание по заданному ключу.</summary>
        /// <param name="Key">Ключ искомого описания.</param>
        /// <param name="Value">Описание.</param>
        /// <returns><c>True</c> - если описание найдено, иначе <c>false</c>.</returns>
        public bool TryGetDescription(string Key, out DescOf Value) 
        {
            if (Dictionary == null)
            {
                Value = default(DescOf);
                return false;
            }
            return Dictionary.TryGetValue(Key, out Value);
        }

        /// <summary>Индекс описания по коду.</summary>
        /// <param name="Key">Код. </param>
        /// <returns>Индекс.</returns>
        public int IndexOf(string Key)
        {
            DescOf i;
            if (!TryGetDescription(Key, out i))
            {
                return -1;
            }
            return base.IndexOf(i);
        }

        /// <summary>Add new item to list.</summary>
        /// <param name="aItem">Added item.</param>
        public void Add(CustomDescription aItem)
        {
            aItem.OwnerList = this;
            base.Add(aItem as DescOf);
        }

        /// <summary>Remove item from the list.</summary>
        /// <param name="aItem">Removed item.</param>  
        public void Remove(CustomDescription aItem)
        {
            base.Remove(aItem as DescOf);
        }

        bool IDescriptionList.Contains(string aKey)
        {
            return Contains(aKey);
        }
    }
    #endregion DescriptionsList
}

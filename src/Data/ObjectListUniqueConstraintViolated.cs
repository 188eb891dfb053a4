using Kernel.Description;

namespace Kernel.Data
{
    /// <summary>
    /// Исключения связанные с данными конкретного объекта
    /// </summary>
    public class ObjectListUniqueConstraintViolated : ObjectListCustomException
    {
        /// <summary>
        /// Нарушение уникального ключа (ошибка связывается с первым объектом)
        /// </summary>
        public ObjectListUniqueConstraintViolated(DMObject aObject1, DMObject aObject2)
            : base(aObject1.List, string.Format(Resource.UniqueConstraintViolated, GetUniqueKeyDescriptor(aObject1.Descriptor))) //сообщение что нарушено ограничение уникальности ключа
        {
            Object1 = aObject1;
            Object2 = aObject2;
        }

        /// <summary>
        /// Первый объект
        /// </summary>
        public DMObject Object1 { get; private set; }
        /// <summary>
        /// Второй объект
        /// </summary>
        public DMObject Object2 { get; private set; }

        /// <summary>
        /// Возвращает Имя ключа
        /// </summary>
        /// <param name="aEntity">описатель entity</param>
        /// <returns></returns>
        public static string GetUniqueKeyDescriptor(Entity aEntity)
        {
            string result = string.Empty;
            foreach (Attribute attr in aEntity.Attributes)
            {
                if (attr.PartOfKey)
                {
                    if (result != string.Empty)
                        result += ", ";
                    result += attr.Name;
                }
            }
            foreach (RelationShip rel in aEntity.inRS)
            {
                if (rel.PartOfKey)
                {
                    if (result != string.Empty)
                        result += ", ";
                    result += rel.Name;
                }
            }
            return result;
        }

        /// <summary>
        /// Проверка на уникальность (проверяется на уникальность сам объект)
        /// </summary>
        /// <param name="aObject">объект для проверки на уникальность</param>
        public static void Check(DMObject aObject)
        {
            DMObject lOther = aObject.FindWithSameKey();
            if (lOther != null)
                throw new ObjectListUniqueConstraintViolated(aObject, lOther);
        }

    }
}

/*
 * Exception types that carry the object or object list an error concerns. Each type overrides
 * Message to wrap the raw text with that object's or list's description, using resource format
 * strings. ObjectDeleteException reads the unwrapped text through GetSourceMessage, so its message
 * is not also given the parent's object prefix. ObjectListIsEmptyException adds static Check
 * helpers that throw when a list is empty.
 */
using System;

namespace Kernel.Data
{
    /// <summary>
    /// Исключения связанные с данными конкретного объекта
    /// </summary>
    public class ObjectCustomException : ApplicationException
    {
        public ObjectCustomException(DMObject aObject)
        {
            // With no message given, base.Message is the framework's default ApplicationException
            // text, and Message still wraps it.
            Object = aObject;
        }

        public ObjectCustomException(DMObject aObject, string aMessage)
            : base(aMessage)
        {
            Object = aObject;
        }

        public ObjectCustomException(DMObject aObject, string aMessage, Exception aInnerException)
            : base(aMessage, aInnerException)
        {
            Object = aObject;
        }

        /// <summary>
        /// объект с которым связана ошибка
        /// </summary>
        public DMObject Object { get; private set; }

        /// <summary>
        /// сообщение об ошибке
        /// </summary>
        public override string Message
        {
            get
            {
                // Combines the name of the object's descriptor, the object itself (through its
                // string form) and the raw message into one text. Reading it dereferences Object
                // and its Descriptor.
                return string.Format(Resource.err_fmt3_CustomObjectException, Object.Descriptor.Name, Object, base.Message);
            }
        }

        /// <summary>
        /// исходное сообщение (без описания объекта)
        /// </summary>
        protected string GetSourceMessage()
        {
            // base.Message skips this class's Message override, so derived classes get the
            // caller's text without the object prefix.
            return base.Message;
        }
    }

    /// <summary>
    /// Ошибка удаления объекта
    /// </summary>
    public class ObjectDeleteException : ObjectCustomException
    {
        public ObjectDeleteException(DMObject aObject)
            : base(aObject)
        {
        }

        public ObjectDeleteException(DMObject aObject, string aMessage)
            : base(aObject, aMessage)
        {
        }

        public ObjectDeleteException(DMObject aObject, string aMessage, Exception aInnerException)
            : base(aObject, aMessage, aInnerException)
        {
        }

        public override string Message
        {
            get
            {
                // The delete text is built from the object alone; the parent's wrapped message is
                // deliberately not used.
                string Result = string.Format(Resource.err_fmt_DeleteObject, Object);
                // The raw message is appended after ": " only when it is non-empty.
                if (GetSourceMessage() != string.Empty)
                    Result = Result + ": " + GetSourceMessage();
                return Result;
            }
        }
    }

    /// <summary>
    /// Исключения связанные со списком объектов
    /// </summary>
    public class ObjectListCustomException : ApplicationException
    {
        public ObjectListCustomException(DMObjectList aList, string aMessage)
            : base(aMessage)
        {
            List = aList;
        }

        /// <summary>
        /// список с которым связана ошибка
        /// </summary>
        public DMObjectList List { get; private set; }

        public override string Message
        {
            get
            {
                // A list with no owner is described by its relationship name only; an owned list
                // also names its owner object, through the three-argument format.
                if (List.Owner == null)
                    return string.Format(Resource.err_fmt2_ObjectListCustomException, List.Descriptor.Name, base.Message);
                return string.Format(Resource.err_fmt3_ObjectListCustomException, List.Owner, List.Descriptor.Name, base.Message);
            }
        }
    }

    /// <summary>
    /// Ошибка - список объектов пуст
    /// </summary>
    public class ObjectListIsEmptyException : ObjectListCustomException
    {
        public ObjectListIsEmptyException(DMObjectList aList)
            : base(aList, Resource.cs_ObjectListIsEmpty)
        {
        }

        public ObjectListIsEmptyException(DMObjectList aList, string aMessage)
            : base(aList, aMessage)
        {
        }

        /// <summary>
        /// Проверить что список не пуст
        /// </summary>
        public static void Check(DMObjectList aList)
        {
            // Throws with the default resource message when the list holds no objects; otherwise
            // returns without effect.
            if (aList.Count == 0)
                throw new ObjectListIsEmptyException(aList);
        }

        /// <summary>
        /// Проверить что список не пуст (с заданным сообщением)
        /// </summary>
        public static void Check(DMObjectList aList, string aMessage)
        {
            // Same test as the one-argument Check, but the thrown exception carries the caller's
            // message.
            if (aList.Count == 0)
                throw new ObjectListIsEmptyException(aList, aMessage);
        }
    }
}

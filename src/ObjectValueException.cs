/*
 * Exceptions that tie an error to a DMObject and an attribute code. The base class only stores
 * both. The change exception builds its message from a resource format using the object's text and
 * the attribute's display name, plus an optional reason.
 */
namespace Kernel
{
  using Kernel.Data;

  /// <summary>
  /// Вызывается при ошибке присвоения атрибуту значения.
  /// </summary>
  public class ObjectValueChangeException : ObjectValueCustomException
  {
    /// <summary>
    /// Without a reason the two-argument format is used; the overloads that take a reason use the
    /// three-argument format.
    /// </summary>
    public ObjectValueChangeException(DMObject aObject, string aCode, System.Exception aInnerException)
        : base(aObject, aCode, GetMessage(aObject, aCode), aInnerException)
    { }
    public ObjectValueChangeException(DMObject aObject, string aCode, string aMessage, System.Exception aInnerException)
        : base(aObject, aCode, GetMessage(aObject, aCode, aMessage), aInnerException)
    { }

    public ObjectValueChangeException(DMObject aObject, string aCode, string aMessage)
        : base(aObject, aCode, GetMessage(aObject, aCode, aMessage))
    { }

    public static string GetMessage(DMObject aObject, string aCode)
    {
        // aCode is looked up in aObject's own descriptor to get the attribute's display name shown
        // in the message.
        return string.Format(Resource.err_ObjectValueChanging_fmt2, aObject.ToString(),
                       aObject.Descriptor.Attributes[aCode].Name);
    }

    public static string GetMessage(DMObject aObject, string aCode, string aMessage)
    {
        return string.Format(Resource.err_ObjectValueChanging_fmt3, aObject.ToString(),
                       aObject.Descriptor.Attributes[aCode].Name, aMessage);
    }
  }

  /// <summary>
  /// Вызывается в случае нарушения доступа к измененению значений объекта.
  /// </summary>
  public class ObjectValueCustomException : KernelException
  {
    private DMObject _object;
    private string code;

    public ObjectValueCustomException(DMObject aObject, string aCode, string aMessage)
        : base(aMessage)
    {
        _object = aObject;
        code = aCode;
    }
    public ObjectValueCustomException(DMObject aObject, string aCode, string aMessage, System.Exception aInnerException)
        : base(aMessage, aInnerException)
    {
        _object = aObject;
        code = aCode;
    }

    public DMObject Object
    {
        get { return _object; }
    }

    public string Code
    {
        get { return code; }
    }
  }
}

/*
 * Registers handler classes by the full name of a control type. The dictionary is filled on the
 * first lookup, when ReadAttributes.Read instantiates the attributes; AllowMultiple lets one class
 * register several pairs.
 */
using System;
using System.Collections.Generic;

namespace Kernel.Edit
{
  [AttributeUsage(System.AttributeTargets.Class, AllowMultiple=true)]
  public class HandlerForComponent : System.Attribute
  {
    private static Dictionary<string, Type> HandlerTypes;

    public HandlerForComponent(Type aControlType, Type aHandlerType)
    {
      HandlerTypes.Add(aControlType.FullName, aHandlerType);
    }

    private static void ReadHandlers()
    {
      HandlerTypes = new Dictionary<string, Type>();
      ReadAttributes.Read(typeof(HandlerForComponent));
    }

    public static Type GetHandlerType(Type aControlType)
    {
      if (HandlerTypes == null)
        ReadHandlers();
      Type result;
      // Walks up the base types until one is registered. For example, an unregistered TextBox
      // falls back through its base classes to Control, which CustomHandler registers.
      for (Type lControlType = aControlType; !HandlerTypes.TryGetValue(lControlType.FullName, out result); lControlType = lControlType.BaseType);
      return result;
    }
  }
}

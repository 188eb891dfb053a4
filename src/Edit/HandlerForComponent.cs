using System;
using System.Collections.Generic;

namespace Kernel.Edit
{
  [AttributeUsage(System.AttributeTargets.Class, AllowMultiple=true)]
  public class HandlerForComponent : System.Attribute
  {
    private static Dictionary<string, Type> HanderTypes;

    public HandlerForComponent(Type aControlType, Type aHandlerType)
    {
      HanderTypes.Add(aControlType.FullName, aHandlerType);
    }

    private static void ReadHandlers()
    {
      HanderTypes = new Dictionary<string, Type>();
      ReadAttributes.Read(typeof(HandlerForComponent));
    }

    public static Type GetHandlerType(Type aControlType)
    {
      if (HanderTypes == null)
        ReadHandlers();
      Type result;
      for (Type lContorlType = aControlType; !HanderTypes.TryGetValue(lContorlType.FullName, out result); lContorlType = lContorlType.BaseType);
      return result;
    }
  }
}

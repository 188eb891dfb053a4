using System;
using Kernel.Description;

namespace Kernel.Data
{
  public delegate void ObjectChangedEventHandler(object sender, ObjectChangedEventArgs e);
  public sealed class ObjectChangedEventArgs : EventArgs
  {
    public ObjectChangedEventArgs(DMObject aObject, Kernel.Description.Attribute aAttribute)
    {
      Object = aObject;
      Attribute = aAttribute;
    }
    public DMObject Object { get; private set; }
    public Kernel.Description.Attribute Attribute { get; private set; }
  }
}

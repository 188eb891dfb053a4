/*
 * Passes the changed object and the attribute involved to event handlers; both are set once, at
 * construction.
 */
using System;
using Kernel.Description;

namespace Kernel.Data
{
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

using System;
using Kernel.Data;
using Kernel.Description;

namespace Kernel
{
    /// <summary> Event delegat for onFindAttribute. </summary>
    public delegate void OnFindAttribute(System.Attribute aAttr, Type aClass);
}

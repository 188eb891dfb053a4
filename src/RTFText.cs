/*
 * RTF text attribute whose value is a string, stored as UTF-16 little-endian bytes with no
 * byte-order mark.
 */
using System;
using System.Text;

using Microsoft.Win32;

namespace Kernel
{
  using Kernel.Description;
  using Kernel.Data;

	/// <summary>
	/// Описывает текстовый RTF-объект.
	/// </summary>
	public class RTFText : BinaryData
	{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="aOwner">Объект создавший аттрибут</param>
    /// <param name="aDescriptor">Дескриптор аттрибута</param>
    public RTFText(DMObject aOwner, Kernel.Description.Attribute aDescriptor) : base(aOwner, aDescriptor)
		{
		}

    public override byte[] GetArray()
    {
      if (Value == null) return new byte[0];
      // Each character becomes two bytes, so "Ab" gives 41 00 62 00.
      return new UnicodeEncoding().GetBytes((Value as string).ToCharArray());
    }

    internal override void InternalSetArray(object aValue)
    {
      // Null bytes give an empty string rather than null.
      if (aValue == null)
      {
        value = String.Empty;
        return;
      }

      UnicodeEncoding lUnicode = new UnicodeEncoding();
      value = lUnicode.GetString(aValue as byte[]);
    }

    public new static Type ValueType
    {
      get { return typeof(String); }
    }

    public override string ToString()
    {
      // Returns null if the value is not a string.
      return Value as string;
    }
  }
}

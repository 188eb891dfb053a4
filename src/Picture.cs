/*
 * Picture attribute whose value is an Image, stored as bytes in BMP form whatever format the image
 * was loaded from.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Kernel
{
  using Kernel.Description;
  using Kernel.Data;

	/// <summary>
	/// Класс предназначен для хранения бинарных данных.
	/// </summary>
	public class Picture : BinaryData
	{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="aOwner">Объект создавший аттрибут</param>
    /// <param name="aDescriptor">Дескриптор аттрибута</param>
    public Picture(DMObject aOwner, Kernel.Description.Attribute aDescriptor) : base(aOwner, aDescriptor)
		{
		}

    public override byte[] GetArray()
    {
      MemoryStream lStream = new MemoryStream();
      if (Value == null) return new byte[0];
      (Value as Image).Save(lStream, ImageFormat.Bmp);
      return lStream.ToArray();
    }

    internal override void InternalSetArray(object aValue)
    {
      // Null bytes, or bytes that fail to decode, leave the previous image in place; zero bytes
      // mean no picture.
      if (aValue == null) return;
      if ((aValue as byte[]).Length == 0) { value = null; return; }
      // The stream is not disposed, because GDI+ requires it to stay open for the lifetime of an
      // image read from it.
      Stream lStream = new MemoryStream(aValue as byte[]);
      try
      {
        value = Image.FromStream(lStream);
      }
      catch
      {
      }
    }

    public new static Type ValueType
    {
      get { return typeof(Image); }
    }
	}
}

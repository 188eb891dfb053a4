/*
 * File attribute whose value is a FileContent holding a file's extension and bytes. UploadFile
 * reads a file and assigns it through Value, so access checks and change tracking apply. GetArray
 * and InternalSetArray convert the content to and from BinaryFormatter bytes, with a binder that
 * rejects any other type name. OpenFile writes the content to a temporary file and opens it with
 * the shell.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Kernel
{
  using Kernel.Description;
  using Kernel.Data;

	[Serializable]
	public class FileContent
	{
		private string ext;
		public string Ext
		{
			get { return ext; }
			set { ext = value; }
		}

		private byte[] data;
		public byte[] Data
		{
			get { return data; }
			set { data = value; }
		}

		public bool IsEmpty
		{
			get { return (ext == null || ext == String.Empty) && (data == null || data.Length == 0); }
		}
	}

	/// <summary>
	/// Допускает при чтении только тип FileContent.
	/// </summary>
	internal sealed class FileContentBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(FileContent).FullName)
				return typeof(FileContent);
			// Any other type name in the stream aborts deserialization with
			// SerializationException, which InternalSetArray swallows.
			throw new SerializationException(typeName);
		}
	}

	/// <summary>
	/// Класс предназначен для хранения фаловых данных.
	/// </summary>
	public class FileData : BinaryData
	{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="aOwner">Объект создавший аттрибут</param>
    /// <param name="aDescriptor">Дескриптор аттрибута</param>
		public FileData(DMObject aOwner, Kernel.Description.Attribute aDescriptor) : base(aOwner, aDescriptor)
		{
			// Starts as empty content, so a new attribute reports IsEmpty rather than holding
			// null.
			value = new FileContent();
		}

		/// <summary>
		/// Загрузка файла в базу.
		/// </summary>
		/// <param name="aFile">Имя файла для загрузки.</param>
		public void UploadFile(string aFile)
		{
			FileStream lFS = File.OpenRead(aFile);
			FileContent lValue = new FileContent();
			try
			{
				lValue.Ext = Path.GetExtension(aFile);
				lValue.Data = new byte[lFS.Length];
				// The whole file is read at once, so its size must fit in an int.
				lFS.Read(lValue.Data, 0, (int)lFS.Length);
			}
			finally
			{
				lFS.Close();
			}

			this.Value = lValue;
		}

		public override byte[] GetArray()
		{
			if (Value == null) return new byte[0];
			BinaryFormatter lBF = new BinaryFormatter();
			MemoryStream lMS = new MemoryStream();

			try
			{
				lBF.Serialize(lMS, Value);
				lMS.Position = 0;

				byte[] buffer = new byte[lMS.Length];
				lMS.Read(buffer, 0, (int)lMS.Length);
				return buffer;
			}
			finally
			{
				lMS.Dispose();
			}
		}

		internal override void InternalSetArray(object aValue)
		{
			BinaryFormatter lBF = new BinaryFormatter();
			lBF.Binder = new FileContentBinder();
			MemoryStream lMS = new MemoryStream();

			try
			{
				// A non-array leaves the value unchanged, an empty array resets it to empty
				// content, and bytes that fail to deserialize keep the old value.
				if (!(aValue is byte[])) return;
				lMS.Write(aValue as byte[], 0, (aValue as byte[]).Length);
				lMS.Position = 0;
				if (lMS.Length == 0)
					value = new FileContent();
				else
					value = lBF.Deserialize(lMS);
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				lMS.Dispose();
			}
		}

		/// <summary>
		/// Открыть файл.
		/// </summary>
		public void OpenFile()
		{
			if (value == null || ((value as FileContent).IsEmpty))
				throw new ObjectValueIsNullException(Owner, Descriptor.Code);

			try
			{
				// A new GUID name in the temp folder keeps each opened copy separate, and the
				// stored extension decides which program Process.Start launches; only its last
				// extension is taken, so no folder part leads the file out of the temp folder.
				string lFileName = Path.GetTempPath() + Guid.NewGuid().ToString() + Path.GetExtension((value as FileContent).Ext);
				using (FileStream lSW = File.Create(lFileName))
				{
					lSW.Write((value as FileContent).Data, 0, (value as FileContent).Data.Length);
					lSW.Close();
				}
				Process.Start(lFileName);
			}
			catch (Exception e)
			{
				// Any failure to write or launch is rethrown with the extension and the original
				// message.
				throw new ApplicationException(
					String.Format(Resource.AppFileOpenError, (value as FileContent).Ext, e.Message));
			}
		}

		public new static Type ValueType
		{
			get { return typeof(FileContent); }
		}
	}
}

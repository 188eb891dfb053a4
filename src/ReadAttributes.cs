/*
 * Reflection scan that reports every class in the loaded assemblies that carries a given attribute
 * type. Each attribute instance found is passed with its class to the callback, so a class with
 * several such attributes triggers several calls.
 */
using System;
using System.Reflection;

namespace Kernel
{
	/// <summary>
	/// Класс, отвечающий за
	/// чтение классов и их аттрибутов
	/// </summary>
	public static class ReadAttributes
	{
		/// <summary>
		/// Проходит по всем сборкам и находит в них
		/// классы с заданным типом аттрибута. 
		/// </summary>
		/// <remarks>
		/// В момент нахождения аттрибута
		/// вызывается событие OnFindAttribute, 
		/// куда передаётся аттрибут и класс по отношению
		/// к которому этот атррибут объявлен.
		/// </remarks>
		/// <param name="aType">Тип аттрибута, который нужно найти</param>
		/// <param name="aFindAttribute">Событие по нахождению аттрибута</param>
		public static void Read(Type aType, OnFindAttribute aFindAttribute)
		{
			foreach (Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type lType in lAssembly.GetTypes())
				{
					// Inherit is false, so attributes declared only on a base class are not
					// reported for derived classes.
					object[] lAttributes = lType.GetCustomAttributes(aType, false);
					if (aFindAttribute != null)
						foreach (Attribute lAttribute in lAttributes)
							aFindAttribute(lAttribute, lType);
				}
		}

		/// <summary>
		/// Производит инициализацию параметров классов
		/// </summary>
		/// <param name="aType">Тип аттрибута, удовлетворяющего условиям</param>
		public static void Read(Type aType)
		{
			// With no callback, the scan only enumerates types and reports nothing.
			Read(aType, null);
		}
	}
}

/*
 * Attribute that ties a class to a description code, with a lazily built registry from code to
 * class. The first lookup scans all loaded assemblies once, and assemblies loaded afterwards are
 * not scanned.
 */
using System;
using System.Collections.Generic;

namespace Kernel
{
  using Kernel.Description;
	using Kernel.Data;

  /// <summary>
  /// Говорит о том, что класс
  /// реализует описанную в аттрибуте дескрипцию.
  /// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RealisationOf : System.Attribute
	{
		#region Private Static
		/// <summary>
		/// Словарь реализуемых объектов.
		/// </summary>
		private static Dictionary<string, Type> realisations;
		/// <summary>
		/// Событие по нахождению атрибута удовлетворяющего заданным условиям
		/// </summary>
		private static void OnFindAttribute(System.Attribute aAttr, Type aClass)
		{
			// Several RealisationOf attributes on one class each add an entry, and Dictionary.Add
			// throws ArgumentException if two classes declare the same code.
			realisations.Add((aAttr as RealisationOf).descriptionCode, aClass);
    }
		#endregion

		#region Private
		/// <summary>
		/// Код дескрипции, реализуемой классом.
		/// </summary>
		private string descriptionCode;
		#endregion

		/// <summary>
		/// Стандартный конструктор, устанавливает 
		/// код реализуемой дескрипции.
		/// </summary>
		public RealisationOf(string aDescriptionCode)
		{
			descriptionCode = aDescriptionCode;
		}

		/// <summary>
		/// Возвращает тип объекта, реализующий дескрипцию.
		/// </summary>
		/// <param name="aCode">Код дескрипции</param>
		/// <returns>Класс</returns>
		public static Type GetRealisationOf(string aCode)
		{
			if (realisations == null)
			{
				realisations = new Dictionary<string, Type>();
				try
				{
					ReadAttributes.Read(typeof(RealisationOf), new OnFindAttribute(OnFindAttribute));
				}
				catch
				{
					// A failed scan is made again on the next lookup.
					realisations = null;
					throw;
				}
			}

			Type lReal;
			// An unknown code returns null rather than throwing.
			if (realisations.TryGetValue(aCode, out lReal))
				return lReal;

			return null;
		}
	}
}

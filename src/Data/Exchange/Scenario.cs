using System.Collections.Generic;

namespace Kernel.Data.Exchange
{
	/// <summary>
	/// Сценарий обмена данными.
	/// </summary>
	public class Scenario
	{
		private List<Element> elements = new List<Element>();

		/// <summary>
		/// Элементы сценария.
		/// </summary>
		public List<Element> Elements
		{
			get { return elements; }
		}

		/// <summary>
		/// Добавляет элемент сценария без фильтра.
		/// </summary>
		public Element Add(string aRelationShip, bool aExportChilds)
		{
			return Add(aRelationShip, aExportChilds, null);
		}

		/// <summary>
		/// Добавляет элемент сценария с фильтром по идентификаторам.
		/// </summary>
		public Element Add(string aRelationShip, bool aExportChilds, long[] aFilter)
		{
			Element lElement = new Element();
			lElement.RelationShip = aRelationShip;
			lElement.ExportChilds = aExportChilds;
			if (aFilter != null)
				lElement.Filter.AddRange(aFilter);
			elements.Add(lElement);
			return lElement;
		}
	}
}

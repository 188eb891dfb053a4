namespace Kernel.Data.BusinessRules
{
	/// <summary>
	/// ActiveUS - система единиц измерения активна.
	/// </summary>
	[RealisationOf("ActiveUS")]
	public class ActiveUS: CustomBusinessRule
	{
		/// <summary>
		/// Производит проверку бизнес-правила
		/// </summary>
		/// <param name="aBusinessRule">описатель правила</param>
		/// <param name="aDataSource">обект требующим применения правила</param>
		/// <returns>true - правило выполнено</returns>
		public override bool Check(Description.BusinessRule aBusinessRule, object aDataSource)
		{
			if (!(aDataSource is UnitSystem))
					throw new BRCantBeApliedException(aBusinessRule, aDataSource);
			return (aDataSource as DMObject).DataManager.UnitSystem != aDataSource;
		}
	}
}

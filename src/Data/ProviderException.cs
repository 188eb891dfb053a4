/*
 * Exceptions for data-provider failures. ChildsRecordsFoundExcepton adds the name of the column
 * involved, and ThereIsNotDataBaseInfo exposes a localized message for missing database
 * information.
 */
using System.Data.SqlClient;

namespace Kernel.Data
{
	public class ProviderException : KernelException
	{
		public ProviderException(string Message) : base(Message) { }

		public static string ThereIsNotDataBaseInfo
		{
			get
			{
				return Resource.ThereIsNotDataBaseInfo;
			}
		}		
	}
	#region SqlException

	public class ChildsRecordsFoundExcepton : ProviderException
	{
		public ChildsRecordsFoundExcepton(string aMessage, string aColumn)
			: base(aMessage)
		{
			Column = aColumn;
		}

		public string Column { get; private set; }
	}
	#endregion
}

/*
 * Base application exception for kernel errors, with an optional inner exception.
 */
using System;

namespace Kernel
{
	public class KernelException : ApplicationException
	{
		public KernelException(String aMessage) : base(aMessage)
		{
		}

		public KernelException(String aMessage, Exception aInnerException) : base(aMessage, aInnerException)
		{
		}
	}
}

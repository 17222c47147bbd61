// Stand-in for the DTM framework's Error library, which cannot be had.
using System;

namespace Error
{
	public class MBErrorException : Exception
	{
		public MBErrorException(string message)
			: base(message)
		{
		}
	}
}

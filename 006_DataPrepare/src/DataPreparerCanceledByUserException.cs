/*
 * Declares an ApplicationException subtype whose constructors add no state, so callers can catch
 * this case by type alone.
 */
using System;

namespace DataPrepare
{
	public class DataPreparerCanceledByUserException : System.ApplicationException
	{
		public DataPreparerCanceledByUserException()
			: base()
		{ }

		public DataPreparerCanceledByUserException(string message)
			: base(message)
		{ }

		public DataPreparerCanceledByUserException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}

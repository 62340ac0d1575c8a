/*
 * Defines an exception type deriving from ApplicationException; it holds no data beyond the
 * message and inner exception that the base stores.
 */
using System;

namespace DataPrepare
{
	public class NoValidHDBDataFoundInTimerangeException: System.ApplicationException
	{
		public NoValidHDBDataFoundInTimerangeException()
			: base()
		{ }

		public NoValidHDBDataFoundInTimerangeException(string message)
			: base(message)
		{ }

		public NoValidHDBDataFoundInTimerangeException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}

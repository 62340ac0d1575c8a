/*
 * Adds a distinct ApplicationException type; its three constructors pass their arguments unchanged
 * to the base class.
 */
using System;

namespace DataPrepare
{
	public class DatapointNotFoundException : System.ApplicationException
	{
		public DatapointNotFoundException()
			: base()
		{ }

		public DatapointNotFoundException(string message)
			: base(message)
		{ }

		public DatapointNotFoundException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}

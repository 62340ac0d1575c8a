/*
 * Declares an ApplicationException subclass with no members of its own, so handlers can match it
 * by type.
 */
using System;

namespace DataPrepare
{
	public class NoValidIntervalForSourceAndDestinationTableException : System.ApplicationException
	{
		/// <summary>
		/// Without arguments the base supplies its default message.
		/// </summary>
		public NoValidIntervalForSourceAndDestinationTableException()
			: base()
		{ }

		public NoValidIntervalForSourceAndDestinationTableException(string message)
			: base(message)
		{ }

		public NoValidIntervalForSourceAndDestinationTableException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}

/*
 * Declares a distinct ApplicationException type whose constructors only forward to the base.
 */
using System;

namespace DataPrepare
{
	public class NoNativeIntervalDeterminedException : System.ApplicationException
	{
		public NoNativeIntervalDeterminedException()
			: base()
		{ }

		public NoNativeIntervalDeterminedException(string message)
			: base(message)
		{ }

		/// <summary>
		/// Keeps a wrapped lower-level error reachable through InnerException.
		/// </summary>
		public NoNativeIntervalDeterminedException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}

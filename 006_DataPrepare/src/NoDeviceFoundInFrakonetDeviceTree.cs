/*
 * Defines an ApplicationException subclass carrying only a message and an inner exception, both
 * handed straight to the base constructors.
 */
using System;

namespace DataPrepare
{
	public class NoDeviceFoundInFrakonetDeviceTree : System.ApplicationException
	{
		public NoDeviceFoundInFrakonetDeviceTree()
					: base()
		{ }

		public NoDeviceFoundInFrakonetDeviceTree(string message)
			: base(message)
		{ }

		public NoDeviceFoundInFrakonetDeviceTree(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}

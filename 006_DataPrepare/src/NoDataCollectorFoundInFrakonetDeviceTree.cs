/*
 * Provides a separate ApplicationException type with no extra fields or logic, so a catch clause
 * can single out this failure.
 */
using System;

namespace DataPrepare
{
	public class NoDataCollectorFoundInFrakonetDeviceTree : System.ApplicationException
	{
		public NoDataCollectorFoundInFrakonetDeviceTree()
					: base()
		{ }

		public NoDataCollectorFoundInFrakonetDeviceTree(string message)
			: base(message)
		{ }

		public NoDataCollectorFoundInFrakonetDeviceTree(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}

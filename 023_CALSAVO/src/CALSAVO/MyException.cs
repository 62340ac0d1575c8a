/*
 * Exception types that job code returns as values rather than throwing. NoError stands for
 * success, so callers test the result with `is NoError` instead of comparing it with null. The
 * other types carry a message, and DevErrorException also keeps the device status.
 */
using System;

namespace CalsaVo
{
	public class NoError : Exception
	{
		public NoError() : base("OK!") { }
	}

	public class AuftragNotFoundException : Exception
	{
		public AuftragNotFoundException(string message) : base(message) { }
	}

	public class NoAuftragInListException : Exception
	{
		public NoAuftragInListException(string message) : base(message) { }
	}

	public class NotEnoughDataException : Exception
	{
		public NotEnoughDataException(string message) : base(message) { }
	}

	public class DevErrorException : Exception
	{
		public eStatus Status { get; set; }
		/// <summary>
		/// The device status is both put into the message and kept in Status.
		/// </summary>
		public DevErrorException(eStatus Status) : base(string.Format("PQM reports Error \"{0}\" ", Status)) { this.Status = Status; }
	}

	public class TimeoutException : Exception
	{
		public TimeoutException(string message) : base(message) { }
	}

	public class AbortException : Exception
	{
		public AbortException(string message) : base(message) { }
	}

	public class NotConnectedException : Exception
	{
		public NotConnectedException(string message) : base(message) { }
	}

	public class ModbusProtokollException : Exception
	{
		public ModbusProtokollException(string message) : base(message) { }
	}
}

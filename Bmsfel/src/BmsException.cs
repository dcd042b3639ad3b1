/*
 * Defines the library's exception types: BmsException for general errors, and BmsParseException,
 * which also carries the line number where parsing failed.
 */
using System;
using System.Runtime.Serialization;

namespace Bmsfel
{
	[Serializable()]
	public class BmsException: ApplicationException
	{
		public BmsException()
		{
		}

		public BmsException(string message)
			: base(message)
		{
		}

		protected BmsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public BmsException(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}
	}

	[Serializable()]
	public class BmsParseException: BmsException
	{
		private int lineNumber;

		public BmsParseException()
		{
		}

		public BmsParseException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Restores the line number that GetObjectData saved under the "LineNumber" key, so both
		/// must keep the same key name.
		/// </summary>
		protected BmsParseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this.lineNumber = info.GetInt32("LineNumber");
		}

		public BmsParseException(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}

		public BmsParseException(string message, System.Exception innerException, int lineNumber)
			: base(message, innerException)
		{
			this.lineNumber = lineNumber;
		}

		public int LineNumber
		{
			get
			{
				return lineNumber;
			}
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("LineNumber", lineNumber);
		}

		public override string Message
		{
			get
			{
				return (base.Message + string.Format("\nLine = {0}.", lineNumber));		
			}
		}
	}
}

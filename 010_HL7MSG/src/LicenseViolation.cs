/*
 * Exception that either worker loop catches to stop its thread.
 */
using System;

namespace HL7MSG
{
	public class LicenseViolation : Exception
	{
		public LicenseViolation(String message) : base(message) { }
	}
}

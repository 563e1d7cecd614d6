/*
 * Assembly-level attribute recording a release build time, given either as a DateTime or as text.
 */
using System;

namespace Intersoft.Crosslight
{
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	sealed class ReleaseBuildAttribute : Attribute
	{
		private readonly DateTime buildDate;

		public ReleaseBuildAttribute(DateTime buildDate)
		{
			this.buildDate = buildDate;
		}

		// This constructor converts the string into a DateTime object
		public ReleaseBuildAttribute(String buildDateString)
		{
			// Text without a zone is read as UTC, and the parsed value is then converted to local
			// time.
			buildDate = DateTime.Parse(buildDateString,
				System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AssumeUniversal);
		}

		public DateTime BuildDate { get { return buildDate; } }
	}
}

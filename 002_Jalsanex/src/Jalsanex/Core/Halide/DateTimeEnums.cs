using System;

namespace Jalsanex.Core.Halide
{
	public enum DateFormats
	{
		/// <summary>
		/// EU day/month/#### format
		/// </summary>
		European,

		/// <summary>
		/// ISO8601 ##/##/## or #/#/# formatted
		/// </summary>
		Sortable,

		/// <summary>
		/// ##/##/## or #/#/# formatted
		/// </summary>
		Slashes,

		/// <summary>
		/// ##.##.## or #.#.# formatted
		/// </summary>
		Dots,

		/// <summary>
		/// January 01, 2008 Formatted
		/// </summary>
		Full,

		/// <summary>
		/// Jan 01, 2008 Formatted
		/// </summary>
		Daily,

		/// <summary>
		/// 01 Jan 08 Formatted
		/// </summary>
		Tidy,

		/// <summary>
		/// Full Weekday
		/// </summary>
		Weekday,

		/// <summary>
		/// Short Weekday
		/// </summary>
		WeekdayShort,

		/// <summary>
		/// Full Month Name
		/// </summary>
		Month,

		/// <summary>
		/// Short Month Name
		/// </summary>
		MonthShort,

		/// <summary>
		/// Mon, 01 Jan 2008
		/// </summary>
		Corporate,

		/// <summary>
		/// Jan 1, 2008 (Same as Daily)
		/// </summary>
		PressRelease,

		/// <summary>
		/// Thu, 01 Jan 2008 00:00:00 EST
		/// </summary>
		Standard,

		/// <summary>
		/// Corporate but without the day of the week
		/// </summary>
		Rss,

		/// <summary>
		/// Universal Time String
		/// </summary>
		Utc,

		/// <summary>
		/// Abbreviated Month, 00, ####
		/// </summary>
		AbbreviatedFull,

		/// <summary>
		/// Soical/Like Facebook formatted date
		/// </summary>
		Social,

		/// <summary>
		/// Friendly like Monday, January 1st 2013 at 1:30pm
		/// </summary>
		Friendly,

		/// <summary>
		/// Has no summary; its format is not set by this enum.
		/// </summary>
		Abstract
	}

    /// <summary>
    /// These are flags, but Year = 5 equals Week | Quarter, so Year cannot be told apart from that
    /// combination.
    /// </summary>
    [Flags]
    public enum DateRangeOptions : byte
    {
        Week = 1,
        Month = 2,
        Quarter = 4,
        Year = 5
    }

    public enum DateDiffComparisonType
    {
        /// <summary>
        /// Compares by Minutes
        /// </summary>
        Minutes,
        /// <summary>
        /// Compares by Hours
        /// </summary>
        Hours,
        /// <summary>
        /// Compares by Seconds
        /// </summary>
        Seconds,
        /// <summary>
        /// Compares by Ticks (1/10000 second)
        /// </summary>
        Ticks,
        /// <summary>
        /// Compares by Milliseconds
        /// </summary>
        Milliseconds,
        /// <summary>
        /// Compares by Years
        /// </summary>
        Years,
        /// <summary>
        /// Compares by Quarters
        /// </summary>
        Quarters,
        /// <summary>
        /// Compares by Days
        /// </summary>
        Days,
        /// <summary>
        /// Months and DaysWhole have no summaries; their meaning is set wherever comparisons are
        /// made.
        /// </summary>
        Months,
        DaysWhole,
        /// <summary>
        /// Compares by Whole Ages (Truncated)
        /// </summary>
        Age,
    }
}

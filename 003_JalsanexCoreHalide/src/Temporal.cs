/*
 * Date arithmetic and formatting: DateDiff takes one TimeSpan and one whole-month count from the
 * two dates and picks the value for the requested unit, and DateFormat renders a date in a named
 * style, two of which are built by the private helpers DaySuffix and SocialDate.
 */
using System.Globalization;

namespace Jalsanex.Core.Halide;

/// <summary>
/// Date differences and named date formats.
/// </summary>
public static class Temporal
{
    /// <summary>
    /// The time from startDate to endDate in the given unit, negative when endDate is earlier,
    /// converted to T (an int cuts off the fraction). Years, Quarters, Months and Age count whole
    /// calendar units; DaysWhole counts calendar days between the dates.
    /// </summary>
    public static T DateDiff<T>(DateTime startDate, DateTime endDate, DateDiffComparisonType comparisonType)
    {
        var span = endDate - startDate;
        // Raw calendar-month gap from the year and month fields only. Example: start Jan 31, end
        // Mar 1 gives 0*12 + 3 - 1 = 2.
        var months = (endDate.Year - startDate.Year) * 12 + endDate.Month - startDate.Month;
        // Step back one month when the last month is not complete. In the example,
        // start.AddMonths(2) is Mar 31, which is after Mar 1, so months becomes 1.
        if (months > 0 && endDate < startDate.AddMonths(months))
        {
            months--;
        }
        else if (months < 0 && endDate > startDate.AddMonths(months))
        {
            // Mirror case for negative gaps. Example: start Mar 15, end Jan 20 gives -2;
            // AddMonths(-2) is Jan 15, which is before Jan 20, so months becomes -1.
            months++;
        }

        // Quarters and Years use integer division, which truncates toward zero: 14 months gives 4
        // quarters and 1 year, and -14 gives -1 year. An unlisted enum value falls back to
        // minutes.
        double result = comparisonType switch
        {
            DateDiffComparisonType.Minutes => span.TotalMinutes,
            DateDiffComparisonType.Hours => span.TotalHours,
            DateDiffComparisonType.Seconds => span.TotalSeconds,
            DateDiffComparisonType.Ticks => span.Ticks,
            DateDiffComparisonType.Milliseconds => span.TotalMilliseconds,
            DateDiffComparisonType.Days => span.TotalDays,
            DateDiffComparisonType.DaysWhole => (endDate.Date - startDate.Date).Days,
            DateDiffComparisonType.Months => months,
            DateDiffComparisonType.Quarters => months / 3,
            DateDiffComparisonType.Years or DateDiffComparisonType.Age => months / 12,
            _ => span.TotalMinutes
        };

        // Truncate for integral targets because Convert.ChangeType rounds (to even) rather than
        // cutting: 2.7 hours would otherwise become 3, not 2.
        if (typeof(T) != typeof(double) && typeof(T) != typeof(decimal) && typeof(T) != typeof(float))
        {
            result = Math.Truncate(result);
        }

        // Throws when the value does not fit T, for example Ticks into an int, or when T is not a
        // convertible type.
        return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Formats a date in one of the named styles, in the current culture's names.
    /// </summary>
    public static string DateFormat(this DateTime date, DateFormats format)
    {
        // Custom patterns use the current culture's month and day names. Utc first converts to
        // universal time, treating an Unspecified date as local. Friendly lower-cases only the
        // time part, so "PM" becomes "pm".
        return format switch
        {
            DateFormats.European => date.ToString("dd/MM/yyyy"),
            DateFormats.Sortable => date.ToString("yyyy/MM/dd"),
            DateFormats.Slashes => date.ToString("M/d/yy"),
            DateFormats.Dots => date.ToString("M.d.yy"),
            DateFormats.Full => date.ToString("MMMM dd, yyyy"),
            DateFormats.Daily => date.ToString("MMM dd, yyyy"),
            DateFormats.Tidy => date.ToString("dd MMM yy"),
            DateFormats.Weekday => date.ToString("dddd"),
            DateFormats.WeekdayShort => date.ToString("ddd"),
            DateFormats.Month => date.ToString("MMMM"),
            DateFormats.MonthShort => date.ToString("MMM"),
            DateFormats.Corporate => date.ToString("ddd, dd MMM yyyy"),
            DateFormats.PressRelease => date.ToString("MMM d, yyyy"),
            DateFormats.Standard => date.ToString("ddd, dd MMM yyyy HH:mm:ss zzz"),
            DateFormats.Rss => date.ToString("dd MMM yyyy"),
            DateFormats.Utc => date.ToUniversalTime().ToString("u", CultureInfo.InvariantCulture),
            DateFormats.AbbreviatedFull => date.ToString("MMM dd, yyyy"),
            DateFormats.Social => SocialDate(date),
            DateFormats.Friendly => date.ToString("dddd, MMMM ") + date.Day + DaySuffix(date.Day) + date.ToString(" yyyy 'at' h:mmtt").ToLower(),
            _ => date.ToString(CultureInfo.CurrentCulture)
        };
    }

    private static string DaySuffix(int day)
    {
        // Days 11 to 13 take "th" despite ending in 1 to 3. Otherwise the last digit decides: 21
        // gives "st", 22 "nd", 23 "rd" and 31 "st".
        return (day % 100) switch
        {
            11 or 12 or 13 => "th",
            _ => (day % 10) switch { 1 => "st", 2 => "nd", 3 => "rd", _ => "th" }
        };
    }

    /// <summary>
    /// "just now", "5 minutes ago", "3 hours ago", "yesterday", "4 days ago", then the date.
    /// </summary>
    private static string SocialDate(DateTime date)
    {
        // Compared against local time, so a UTC date shifts the result. A future date gives a
        // negative span and lands in "just now".
        var span = DateTime.Now - date;

        if (span.TotalMinutes < 1)
        {
            return "just now";
        }

        if (span.TotalHours < 1)
        {
            // Counts are truncated: 90 seconds gives "1 minute ago" and 119 minutes gives "1 hour
            // ago".
            return $"{(int)span.TotalMinutes} minute{((int)span.TotalMinutes == 1 ? "" : "s")} ago";
        }

        if (span.TotalDays < 1)
        {
            return $"{(int)span.TotalHours} hour{((int)span.TotalHours == 1 ? "" : "s")} ago";
        }

        // Any age from 24 up to 48 hours reads "yesterday", whatever the calendar day.
        if (span.TotalDays < 2)
        {
            return "yesterday";
        }

        // Ages of 2 to 6 days count whole days; from 7 days on the date itself is shown.
        return span.TotalDays < 7 ? $"{(int)span.TotalDays} days ago" : date.ToString("MMM d, yyyy");
    }
}

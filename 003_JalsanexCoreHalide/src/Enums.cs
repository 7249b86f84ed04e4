/*
 * Declares four enumerations: units for cropping strings, time format choices, outcomes of a
 * tracking request, and kinds of input validation.
 */
namespace Jalsanex.Core.Halide
{
    public enum StringCropType {
        Characters,
        Words
    }
    public enum TimeFormats {
        Standard = 0,
        SqlMilitary = 1,
        Military = 2
    }
    /// <summary>
    /// OK is zero, so a default-initialized TrackResult reads as success.
    /// </summary>
    public enum TrackResult {
        OK = 0,
        Blacklisted = 1,
        BadRequest = 2,
        RateLimited = 3,
        BadToken = 4,
        NoToken = 5
    }
    /// <summary>
    /// Values run from 0 to 18 with no gaps. Adding a member without changing existing numbers
    /// keeps integers cast to or from these members meaning the same thing.
    /// </summary>
    public enum ValidationOptions {
        Length = 0,
        Email = 1,
        EmailList = 2,
        Number = 3,
        PureNumber = 4,
        NonZero = 5,
        Currency = 6,
        Date = 7,
        Time = 8,
        Telephone = 9,
        Telephone10 = 10,
        CreditCard = 11,
        ZipCode = 12,
        Url = 13,
        IPv4Address = 14,
        Ssn = 15,
        Domain = 16,
        FullNameWithComma = 17,
        USStateAbbreviation = 18
    }
}

/*
 * Named number display styles: currency, three telephone layouts and progress.
 */
namespace Jalsanex.Core.Halide
{
	public enum NumberFormats
    {
        Currency,
        TelephoneFull,
        TelephoneDots,
        TelephoneHyphens,
        Progress
    }
}

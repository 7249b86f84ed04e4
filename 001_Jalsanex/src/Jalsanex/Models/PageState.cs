namespace Jalsanex.Models;

/// <summary>
/// The state of one page request, filled by JalsanexViewPage and read by the page helpers.
/// </summary>
public sealed class PageState
{
    public HttpRequest Request { get; set; }
    public HttpResponse Response { get; set; }
    public bool Redirecting { get; set; }
    public bool Forbidden { get; set; }
    public bool UsePlatformCache { get; set; }
    public bool UseContentCache { get; set; }
    public string Scheme { get; set; } = string.Empty;
    public string Host { get; set; } = string.Empty;
    public int Port { get; set; }
    public string Path { get; set; } = string.Empty;
    public string QueryString { get; set; } = string.Empty;
}

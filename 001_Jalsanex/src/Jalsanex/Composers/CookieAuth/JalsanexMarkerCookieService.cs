/*
 * Writes, reads and deletes the "JalsanexBackofficeAuth" cookie, which holds "1" or "0" encrypted
 * by a Data Protection protector. TryReadMarker returns true only when the cookie is present,
 * unprotects, and equals "1". A missing or unreadable cookie reads as false.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
namespace Jalsanex.Composers.CookieAuth;

/// <inheritdoc />
public class JalsanexMarkerCookieService : IJalsanexMarkerCookieService
{
    /// <summary>
    /// Payloads unprotect only with a protector made for the same purpose string,
    /// "Jalsanex.CookieAuth.Marker".
    /// </summary>
    private readonly IDataProtector _protector;

    /// <summary>
    /// Initializes a new instance of the <see cref="JalsanexMarkerCookieService"/> class.
    /// </summary>
    public JalsanexMarkerCookieService(IDataProtectionProvider provider) =>
        _protector = provider.CreateProtector("Jalsanex.CookieAuth.Marker");

    /// <inheritdoc />
    public void SetMarker(HttpContext http, bool value, DateTimeOffset? expires = null)
    {
        var protectedValue = _protector.Protect(value ? "1" : "0");
        // HttpOnly is off, so page scripts can see this cookie. A null expires leaves Expires
        // unset, which makes it a session cookie.
        var options = new CookieOptions
        {
            HttpOnly = false,
            Secure = true,
            SameSite = SameSiteMode.Lax,
            Path = "/",
            Expires = expires?.UtcDateTime
        };

        http.Response.Cookies.Append("JalsanexBackofficeAuth", protectedValue, options);
    }

    /// <inheritdoc />
    public bool TryReadMarker(HttpContext http)
    {
        if (!http.Request.Cookies.TryGetValue("JalsanexBackofficeAuth", out var protectedValue))
        {
            return false;
        }

        try
        {
            var unprotected = _protector.Unprotect(protectedValue);
            return unprotected == "1";
        }
        catch
        {
            // Tampered or invalid cookie -> treat as not authenticated
            return false;
        }
    }

    /// <inheritdoc />
    public void RemoveMarker(HttpContext http) =>
        http.Response.Cookies.Delete("JalsanexBackofficeAuth", new CookieOptions { Path = "/" });
}

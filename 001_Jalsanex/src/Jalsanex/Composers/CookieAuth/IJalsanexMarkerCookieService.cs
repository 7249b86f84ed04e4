using Microsoft.AspNetCore.Http;
namespace Jalsanex.Composers.CookieAuth;

/// <summary>
/// Keeps a protected marker cookie that tells the site's pages whether a back-office user is
/// signed in.
/// </summary>
public interface IJalsanexMarkerCookieService
{
    /// <summary>
    /// Writes the marker; a null expiry makes it a session cookie.
    /// </summary>
    void SetMarker(HttpContext http, bool value, DateTimeOffset? expires = null);

    /// <summary>
    /// True only when the request carries an intact marker set to true.
    /// </summary>
    bool TryReadMarker(HttpContext http);

    /// <summary>
    /// Deletes the marker.
    /// </summary>
    void RemoveMarker(HttpContext http);
}

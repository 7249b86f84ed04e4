/*
 * Keeps the marker cookie in step with back-office tokens by handling two OpenIddict server
 * events. Generating an access token sets the marker to true, and answering a revocation request
 * deletes it. Both handlers act only when the transaction comes from an ASP.NET Core request;
 * otherwise they return without doing anything.
 */
using Microsoft.AspNetCore;
using OpenIddict.Server;
using OpenIddict.Server.AspNetCore;
using static OpenIddict.Abstractions.OpenIddictConstants;

namespace Jalsanex.Composers.CookieAuth;

/// <summary>
/// Sets the marker cookie when an access token is issued and removes it when a revocation is
/// answered (back-office sign-out).
/// </summary>
public sealed class JalsanexOpenIddictServerEventsHandler :
    IOpenIddictServerHandler<OpenIddictServerEvents.GenerateTokenContext>,
    IOpenIddictServerHandler<OpenIddictServerEvents.ApplyRevocationResponseContext>
{
    private readonly IJalsanexMarkerCookieService _markerCookieService;

    public JalsanexOpenIddictServerEventsHandler(IJalsanexMarkerCookieService markerCookieService) =>
        _markerCookieService = markerCookieService;

    public ValueTask HandleAsync(OpenIddictServerEvents.GenerateTokenContext context)
    {
        HttpContext? http = context.Transaction.GetHttpRequest()?.HttpContext;

        // Only access tokens set the marker, so refresh, identity or other tokens generated in the
        // same request leave it untouched.
        if (http is not null && context.TokenType == TokenTypeIdentifiers.AccessToken)
        {
            // No expiry is passed, so the marker is written as a session cookie.
            _markerCookieService.SetMarker(http, true);
        }

        return ValueTask.CompletedTask;
    }

    public ValueTask HandleAsync(OpenIddictServerEvents.ApplyRevocationResponseContext context)
    {
        HttpContext? http = context.Transaction.GetHttpRequest()?.HttpContext;

        if (http is not null)
        {
            // The marker is removed for every revocation response that reaches this handler,
            // without checking whether the response carries an error.
            _markerCookieService.RemoveMarker(http);
        }

        return ValueTask.CompletedTask;
    }
}

/*
 * Integration tests against one shared booted site. A helper signs in as the admin through login,
 * PKCE authorize and token exchange. The tests check that sign-in sets the marker cookie and
 * revocation expires it, that two-factor setup returns a decodable QR code of an otpauth URL and
 * rejects a wrong code, that the Sysafen property editor points at the cache-clearing endpoint,
 * and that a controller derived from JalsanexControllerBase appears in the jalsanex OpenAPI
 * document.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Jalsanex.Composers.CookieAuth;
using Jalsanex.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using OpenIddict.Abstractions;
using OtpNet;
using SkiaSharp;
using Umbraco.Cms.Core.Manifest;
using Umbraco.Cms.Core.Services;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Jalsanex.Tests;

/// <summary>
/// Tests in one xUnit collection share the SiteFactory instance and do not run in parallel with
/// each other.
/// </summary>
[Collection(SiteCollection.Name)]
public class BackOfficeTests(SiteFactory site)
{
    private const string Api = "/umbraco/management/api/v1";
    /// <summary>
    /// The provider name with its spaces escaped for use in a URL; the unescaped form is passed to
    /// DisableAsync below.
    /// </summary>
    private const string Provider = "Authenticator%20App%20Provider";

    /// <summary>
    /// Signs in as the README's admin through the back office's own OAuth flow (login, authorize
    /// with PKCE, token); Umbraco keeps the tokens in cookies and takes "[redacted]" in their place.
    /// </summary>
    private async Task<(HttpClient Client, HttpResponseMessage Token)> SignInAsync()
    {
        // Redirects are off so the authorize step's 302 and its Location header can be read. The
        // client carries the login cookie on to authorize.
        var client = site.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost"), AllowAutoRedirect = false });
        var login = await client.PostAsJsonAsync($"{Api}/security/back-office/login", new { username = "admin@jalsanex.local", password = "Jalsanex-Admin-1234" });
        Assert.Equal(HttpStatusCode.OK, login.StatusCode);

        using var scope = site.Services.CreateScope();
        var applications = scope.ServiceProvider.GetRequiredService<IOpenIddictApplicationManager>();
        var application = await applications.FindByClientIdAsync("umbraco-back-office");
        var redirectUri = (await applications.GetRedirectUrisAsync(application!)).First();

        // The PKCE verifier is 64 hex characters from 32 random bytes. The challenge is the
        // base64url SHA-256 of that verifier, as the S256 method requires.
        var verifier = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var challenge = Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlEncode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
        var authorize = await client.GetAsync($"{Api}/security/back-office/authorize?client_id=umbraco-back-office&response_type=code&scope=offline_access&code_challenge_method=S256&code_challenge={challenge}&redirect_uri={Uri.EscapeDataString(redirectUri)}");
        Assert.Equal(HttpStatusCode.Found, authorize.StatusCode);
        var code = System.Web.HttpUtility.ParseQueryString(authorize.Headers.Location!.Query)["code"];

        // The exchange must repeat the same redirect_uri and send the verifier whose hash was
        // given as the challenge.
        var token = await client.PostAsync($"{Api}/security/back-office/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code",
            ["client_id"] = "umbraco-back-office",
            ["code"] = code!,
            ["redirect_uri"] = redirectUri,
            ["code_verifier"] = verifier
        }));
        Assert.Equal(HttpStatusCode.OK, token.StatusCode);

        client.DefaultRequestHeaders.Authorization = new("Bearer", "[redacted]");
        return (client, token);
    }

    /// <summary>
    /// Returns the first Set-Cookie value for the marker cookie, or null when the response sets
    /// none.
    /// </summary>
    private static string? MarkerCookie(HttpResponseMessage response) =>
        response.Headers.TryGetValues("Set-Cookie", out var cookies)
            ? cookies.FirstOrDefault(c => c.StartsWith("JalsanexBackofficeAuth="))
            : null;

    [Fact]
    public async Task SignInSetsTheMarkerCookieAndSignOutRemovesIt()
    {
        var (client, token) = await SignInAsync();

        var marker = MarkerCookie(token);
        Assert.NotNull(marker);
        var http = new DefaultHttpContext();
        // Only the name=value part before the first ';' is sent, as a browser would, leaving out
        // attributes such as path and expiry.
        http.Request.Headers.Cookie = marker!.Split(';')[0];
        Assert.True(site.Services.GetRequiredService<IJalsanexMarkerCookieService>().TryReadMarker(http));

        var revoke = await client.PostAsync($"{Api}/security/back-office/revoke", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = "umbraco-back-office",
            ["token"] = "[redacted]",
            ["token_type_hint"] = "access_token"
        }));
        Assert.Equal(HttpStatusCode.OK, revoke.StatusCode);
        // The revoke response re-sets the marker with an expiry at the Unix epoch, which removes
        // it.
        Assert.Contains("expires=Thu, 01 Jan 1970", MarkerCookie(revoke));
    }

    [Fact]
    public async Task TwoFactorSetupGivesAQrCodeOfTheTotpUrlAndAcceptsOnlyTheRightCode()
    {
        var (client, _) = await SignInAsync();

        var setup = await client.GetFromJsonAsync<JsonElement>($"{Api}/user/current/2fa/{Provider}");
        var secret = setup.GetProperty("secret").GetString()!;
        var png = Convert.FromBase64String(setup.GetProperty("qrCodeSetupImageUrl").GetString()!.Replace("data:image/png;base64,", string.Empty));

        // The bitmap is copied to Bgra8888 so its byte layout matches the BGRA32 format given to
        // ZXing. An unreadable image decodes to null and fails the StartsWith check.
        using var bitmap = SKBitmap.Decode(png).Copy(SKColorType.Bgra8888);
        var luminance = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
        var url = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(luminance)))?.Text;
        Assert.StartsWith("otpauth://totp/", url);
        // The otpauth URL carries the secret Base32-encoded, and it is decoded before computing a
        // code.
        var base32 = System.Web.HttpUtility.ParseQueryString(new Uri(url!).Query)["secret"]!;

        // A fixed wrong code must be refused with 400 before the right one is tried.
        var wrong = await client.PostAsJsonAsync($"{Api}/user/current/2fa/{Provider}", new { code = "000000", secret });
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);

        // The user is looked up before the try block so the finally block can always disable
        // two-factor for it.
        var user = await site.Services.GetRequiredService<IUserService>().GetAsync(Umbraco.Cms.Core.Constants.Security.SuperUserKey);
        try
        {
            // ComputeTotp uses the current time with Otp.NET's defaults of 30-second steps and 6
            // digits.
            var right = await client.PostAsJsonAsync($"{Api}/user/current/2fa/{Provider}", new { code = new Totp(Base32Encoding.ToBytes(base32)).ComputeTotp(), secret });
            Assert.Equal(HttpStatusCode.OK, right.StatusCode);
        }
        finally
        {
            // Other tests sign in as the same user without a code.
            await site.Services.GetRequiredService<ITwoFactorLoginService>().DisableAsync(user!.Key, "Authenticator App Provider");
        }
    }

    [Fact]
    public async Task SysafenEditorsHaveTheirUiAndTheClearCachesButtonCallsTheUtilityEndpoint()
    {
        var manifests = await site.Services.GetRequiredService<IPackageManifestService>().GetAllPackageManifestsAsync();
        // Each extension is serialized to JSON so that its alias and element can be read by
        // property name.
        var extensions = manifests.Single(m => m.Name == "Sysafen").Extensions.Select(e => JsonSerializer.SerializeToElement(e)).ToList();

        var dataType = (await site.Services.GetRequiredService<IDataTypeService>().GetByEditorAliasAsync("MakeRestCallPropertyEditor")).Single();
        // The data type's UI alias must match exactly one extension of the Sysafen manifest.
        var ui = extensions.Single(e => e.GetProperty("alias").GetString() == dataType.EditorUiAlias);
        var restUrl = (string)dataType.ConfigurationData["restUrl"];
        Assert.StartsWith("/umbraco/api/utility/clearcaches", restUrl);
        // The stored URL, called as is by an anonymous client, must not answer "Invalid key".
        Assert.DoesNotContain("Invalid key", await site.CreateClient().GetStringAsync(restUrl));

        // The extension's element path must serve a script that reads the restUrl setting.
        var script = await site.CreateClient().GetAsync(ui.GetProperty("element").GetString());
        Assert.Equal(HttpStatusCode.OK, script.StatusCode);
        Assert.Contains("restUrl", await script.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task TheJalsanexDocumentListsACallersActionAndTheUiListsIt()
    {
        var client = site.CreateClient();
        var document = await client.GetFromJsonAsync<JsonElement>("/umbraco/openapi/jalsanex.json");

        Assert.Equal("Jalsanex Management Api", document.GetProperty("info").GetProperty("title").GetString());
        Assert.Equal("Latest", document.GetProperty("info").GetProperty("version").GetString());
        // Assert.Single ensures the document holds only the test controller's route and nothing
        // else.
        var path = Assert.Single(document.GetProperty("paths").EnumerateObject());
        Assert.Equal("/umbraco/jalsanex/api/v1/jalsanex/hello", path.Name);
        // The operationId is the controller action's method name.
        Assert.Equal(nameof(CallersJalsanexController.SayHello), path.Value.GetProperty("get").GetProperty("operationId").GetString());
        // index.js must list the document's URL and title so the API UI offers it.
        Assert.Contains("{\"url\":\"/umbraco/openapi/jalsanex.json\",\"name\":\"Jalsanex Management Api\"}", await client.GetStringAsync("/umbraco/openapi/index.js"));
    }
}

/// <summary>
/// A caller's controller: deriving from the base gives it the back-office route, the access policy and
/// the jalsanex API document.
/// </summary>
public class CallersJalsanexController : JalsanexControllerBase
{
    /// <summary>
    /// Joined to the base controller's route, this gives the single path checked above.
    /// </summary>
    [HttpGet("hello")]
    public IActionResult SayHello() => Ok("hello");
}

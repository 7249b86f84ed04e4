/*
 * Unit tests for the Halide helper library, run against a temporary folder rather than the shared
 * site. xUnit creates a new instance for each test, so the constructor gives every test its own
 * root with a wwwroot and a minimal IWebHostEnvironment pointing at it, and Dispose deletes the
 * whole folder. MakeJwt and Request build HS256 tokens and bearer requests for the token and
 * rate-limit tests. The remaining tests call the string, cache, packaging, date, storage and SQL
 * helpers directly.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using OtpNet;
using Jalsanex.Components;
using Jalsanex.Core.Halide;
using Jalsanex.Endpoints;
using Jalsanex.Extensions;
using Jalsanex.Models.Search;
using Umbraco.Cms.Core.Cache;

namespace Jalsanex.Tests;

public sealed class HalideTests : IDisposable
{
    /// <summary>
    /// A URL-safe Base64 secret; the tests below verify tokens against it.
    /// </summary>
    private const string Secret = "c2FjybZ7TEuckL7uj9YtsZWlsJDzn40ajF6pRvG2BOK1FH";
    /// <summary>
    /// A GUID-named folder under the system temp path, unique for each test instance.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "jalsanex-halide-" + Guid.NewGuid().ToString("N"));
    private readonly HostEnvironment _env;

    public HalideTests()
    {
        Directory.CreateDirectory(Path.Combine(_root, "wwwroot"));
        _env = new HostEnvironment { ContentRootPath = _root, WebRootPath = Path.Combine(_root, "wwwroot") };
    }

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// The doubled slash collapses, web paths map under wwwroot, content paths map under the root,
    /// and an empty path maps to an empty string.
    /// </summary>
    [Theory]
    [InlineData("/css//site.css", false, "wwwroot/css/site.css")]
    [InlineData("umbraco/Data/TEMP", true, "umbraco/Data/TEMP")]
    [InlineData("", false, "")]
    public void StorageMapsWebPathsUnderTheRoot(string path, bool useContentPath, string expected)
    {
        var mapped = Jalsanex.Extensions.Storage.MapPath(path, _env, useContentPath);

        Assert.Equal(expected == "" ? "" : Path.Combine(_root, expected), mapped);
    }

    [Fact]
    public async Task ScssInjectsSortedPartialImportsRelativeToTheStylesheet()
    {
        var css = Path.Combine(_root, "wwwroot", "css");
        Directory.CreateDirectory(Path.Combine(css, "partials"));
        File.WriteAllText(Path.Combine(css, "partials", "_b.scss"), "");
        File.WriteAllText(Path.Combine(css, "partials", "_a.scss"), "");
        // The import lines are written between this BEGIN and END marker pair.
        File.WriteAllText(Path.Combine(css, "_all.scss"), "body{}\n// $HALIDE_PARTIALS:BEGIN\n// $HALIDE_PARTIALS:END\n");

        await Scss.InjectScssPartials("/css", "_all.scss", "/css/partials", _env);

        var scss = File.ReadAllText(Path.Combine(css, "_all.scss"));
        // Imports are sorted by file name (_a before _b), written relative to the stylesheet's
        // folder and separated by CRLF.
        Assert.Contains("BEGIN\r\n@import \"partials/_a.scss\";\r\n@import \"partials/_b.scss\";\r\n// $HALIDE_PARTIALS:END", scss);
    }

    [Fact]
    public void RestSecurityTracksTokensMadeWithTheSecret()
    {
        var cache = new ObjectCacheAppCache();
        // At most 2 requests are allowed within 60 seconds.
        var config = new RestSecurityConfig { Base64Secret = Secret, RateLimitCount = 2, RateLimitSeconds = 60 };
        var key = Guid.NewGuid();
        var valid = MakeJwt($"{{\"key\":\"{key}\",\"exp\":{DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds()}}}", Secret);

        // No Authorization header gives NoToken; a token signed with another secret gives
        // BadToken.
        Assert.Equal(TrackResult.NoToken, new DefaultHttpContext().Request.TrackRequest(config, cache));
        Assert.Equal(TrackResult.BadToken, Request(MakeJwt($"{{\"key\":\"{key}\",\"exp\":9999999999}}", "b3RoZXI")).TrackRequest(config, cache));
        Assert.Equal(key, Request(valid).GetKeyFromToken());
        // The cache carries the count across calls: two calls pass and the third within the window
        // is rate limited.
        Assert.Equal(TrackResult.OK, Request(valid).TrackRequest(config, cache));
        Assert.Equal(TrackResult.OK, Request(valid).TrackRequest(config, cache));
        Assert.Equal(TrackResult.RateLimited, Request(valid).TrackRequest(config, cache));
    }

    /// <summary>
    /// Rows: a far expiry is valid, a past expiry is expired, a missing exp is reported as such,
    /// and another signing secret is invalid even with a good exp.
    /// </summary>
    [Theory]
    [InlineData("{\"exp\":9999999999}", Secret, Secrets.JwtStatus.Valid)]
    [InlineData("{\"exp\":1000}", Secret, Secrets.JwtStatus.Expired)]
    [InlineData("{\"key\":\"x\"}", Secret, Secrets.JwtStatus.InvalidMissingExpiration)]
    [InlineData("{\"exp\":9999999999}", "b3RoZXI", Secrets.JwtStatus.Invalid)]
    public void VerifyJwtChecksSignatureThenExpiry(string payload, string signingSecret, Secrets.JwtStatus expected)
    {
        Assert.Equal(expected, MakeJwt(payload, signingSecret).VerifyJwt(Secret));
    }

    [Fact]
    public void EncryptedTextDecryptsOnlyWithItsSecret()
    {
        // A fresh random 128-byte secret in URL-safe Base64.
        var secret = Secrets.GenerateRandomBytes(128).ToUrlBase64String();
        var encrypted = "form|2026-01-01T00:00:00+00:00".Encrypt(secret);

        Assert.Equal("form|2026-01-01T00:00:00+00:00", encrypted.Decrypt<string>(secret));
        // Decrypting with a different secret yields null rather than throwing.
        Assert.Null(encrypted.Decrypt<string>(Secrets.GenerateRandomBytes(128).ToUrlBase64String()));
    }

    [Fact]
    public void TotpCodeFromTheTextCodeVerifies()
    {
        var secret = Guid.NewGuid().ToString();
        // The text code is the Base32 secret an authenticator app uses; a code computed for one
        // hour ahead is rejected.
        var app = new Totp(Base32Encoding.ToBytes(secret.GenerateTotpTextCode()));

        Assert.True(secret.VerifyTotpCode(app.ComputeTotp()));
        Assert.False(secret.VerifyTotpCode(app.ComputeTotp(DateTime.UtcNow.AddHours(1))));
    }

    [Theory]
    [InlineData("Café Menu & Drinks!", "cafe-menu-drinks")]
    [InlineData("--Über  uns--", "uber-uns")]
    public void MakeSlugGivesLowerCaseHyphenatedAscii(string name, string slug)
    {
        Assert.Equal(slug, name.MakeSlug());
    }

    [Fact]
    public void UrlAndPathStringRules()
    {
        // Right returns the text after the last occurrence of the marker, or null when the marker
        // is absent.
        Assert.Equal("key123", "/site/key123".Right("/"));
        Assert.Null("key123".Right("/"));
        Assert.Equal("partials/", "/css/partials/".Right("/css/"));
        Assert.Equal("?width=10&quality=80", "/media/a.jpg?width=10&quality=80".QueryString());
        Assert.Equal("/media/a.jpg", "/media/a.jpg?width=10".RemoveQueryString());
        Assert.Equal("a.jpg", "/media/a.jpg?width=10".GetFilename());
        Assert.Equal("JalsanexRichText", "jalsanexRichText".ToPascalCase());
        Assert.Equal(Guid.Parse("4fa7a1b2c3d44e5f8a9b0c1d2e3f4a5b"), "umb://media/4fa7a1b2c3d44e5f8a9b0c1d2e3f4a5b".UdiToGuid());
        // Inserts a space after every 4 characters.
        Assert.Equal("ABCD EFGH", "ABCDEFGH".InsertSpacesInSequence(4));
        // Removes the trailing separator with an ordinal comparison.
        Assert.Equal("Name - Email", new StringBuilder("Name - Email - ").TrimEnd(" - ", StringComparison.Ordinal).ToString());
    }

    [Fact]
    public void AppCacheKeyIgnoresQueryOrderAndSafeGetConverts()
    {
        var page = Guid.NewGuid();
        var a = new DefaultHttpContext();
        a.Request.QueryString = new QueryString("?a=1&b=2");
        var b = new DefaultHttpContext();
        b.Request.QueryString = new QueryString("?b=2&a=1");
        var cache = new ObjectCacheAppCache();
        // Stores the string "42"; SafeGetCacheItem converts it to the int type of the default, and
        // a missing key returns the default 7.
        cache.Insert("n", () => "42");

        // The two requests list the same parameters in a different order and still get the same
        // key, which starts with "c|" and the shrunk page GUID.
        Assert.Equal(CacheHelpers.MakeAppCacheKey(page, "Block", a), CacheHelpers.MakeAppCacheKey(page, "Block", b));
        Assert.StartsWith("c|" + page.ShrinkGuid(), CacheHelpers.MakeAppCacheKey(page, "Block", a));
        Assert.Equal(42, cache.SafeGetCacheItem("n", 0));
        Assert.Equal(7, cache.SafeGetCacheItem("missing", 7));
    }

    [Fact]
    public void ShrunkGuidExpandsBackAndBadInputGivesNull()
    {
        var guid = Guid.NewGuid();

        // A shrunk GUID is 22 characters long and expands back to the same GUID, while a string
        // that is not one expands to null.
        Assert.Equal(22, guid.ShrinkGuid().Length);
        Assert.Equal(guid, guid.ShrinkGuid().ExpandGuid());
        Assert.Null("abcd".ExpandGuid());
    }

    [Fact]
    public void ObjectsFindsCreatableSubtypesAndPackagesCompressed()
    {
        // GetInheritedTypes lists subtypes and leaves out the base type itself.
        Assert.Contains(typeof(DefaultExamineFields), typeof(ExamineCustomFields).GetInheritedTypes());
        Assert.Contains(typeof(ThemedImageDownload), Objects.GetInheritedTypes(typeof(IJalsanexEndpointBase), true));
        Assert.DoesNotContain(typeof(ExamineCustomFields), typeof(ExamineCustomFields).GetInheritedTypes());

        // 500 repeated characters compress to fewer than 500 characters and unpack back to the
        // full length.
        var packed = new Dictionary<string, string> { ["a"] = new string('x', 500) }.Package(true);
        Assert.True(packed.Length < 500);
        Assert.Equal(500, packed.UnPackage<Dictionary<string, string>>(true)["a"].Length);
        Assert.Equal("hi", "hi".Package().UnPackage<string>());
        Assert.Equal([1, 2], new List<int> { 1, 2 }.PackageAndEncode().DecodeAndUnPackage<List<int>>());

        // Synchronizing copies a source item that the destination list lacks.
        var destination = new List<Named> { new() { Name = "a" } };
        // Items are matched by name: "b" is missing from the destination and is copied in, and
        // this call returns false.
        Assert.False(Objects.Synchronize(new List<Named> { new() { Name = "a" }, new() { Name = "b" } }, destination));
        Assert.Equal(["a", "b"], destination.Select(n => n.Name));
    }

    private sealed class Named
    {
        public string Name { get; set; } = string.Empty;
    }

    [Fact]
    public async Task StorageCopyOfAMissingFolderFails()
    {
        // Copying a folder that does not exist throws DirectoryNotFoundException.
        await Assert.ThrowsAsync<DirectoryNotFoundException>(() => Jalsanex.Core.Halide.Storage.DirectoryCopy(Path.Combine(_root, "missing"), Path.Combine(_root, "copy")));
    }

    /// <summary>
    /// 90 seconds gives 1 and -150 seconds gives -2: whole minutes, truncated toward zero, keeping
    /// the sign of end minus start.
    /// </summary>
    [Theory]
    [InlineData(90, 1)]
    [InlineData(-150, -2)]
    public void DateDiffCountsWholeMinutesFromStartToEnd(int seconds, int minutes)
    {
        var start = new DateTime(2026, 1, 1, 12, 0, 0);

        Assert.Equal(minutes, Temporal.DateDiff<int>(start, start.AddSeconds(seconds), DateDiffComparisonType.Minutes));
    }

    [Fact]
    public void SqlExecuteReportsFailuresWithItsPrefix()
    {
        // Port 1 on the loopback address with a one-second timeout and no retries, so the
        // connection fails quickly.
        var settings = new SqlExecuteSettings { ConnectionString = "Server=127.0.0.1,1;Connect Timeout=1;ConnectRetryCount=0;Encrypt=False", CommandText = "select 1" };

        Assert.StartsWith("SqlExecute() => ", Assert.Throws<Exception>(() => Sql.Execute(settings)).Message);
    }

    /// <summary>
    /// A request whose Authorization header holds the token as a bearer value.
    /// </summary>
    private static HttpRequest Request(string token)
    {
        var context = new DefaultHttpContext();
        context.Request.Headers.Authorization = "Bearer " + token;
        return context.Request;
    }

    private static string MakeJwt(string payload, string secret)
    {
        // Header and payload are Base64URL-encoded and joined with a dot, then HMAC-SHA256-signed
        // with the decoded secret and the signature appended.
        var unsigned = "{\"alg\":\"HS256\",\"typ\":\"JWT\"}".Base64UrlEncode() + "." + payload.Base64UrlEncode();
        var signature = HMACSHA256.HashData(secret.Base64UrlDecodeToBytes()!, Encoding.UTF8.GetBytes(unsigned));
        return unsigned + "." + signature.Base64UrlEncode();
    }

    /// <summary>
    /// Only the two root paths are read by the helpers under test; the file providers are empty.
    /// </summary>
    private sealed class HostEnvironment : IWebHostEnvironment
    {
        public string WebRootPath { get; set; } = string.Empty;
        public IFileProvider WebRootFileProvider { get; set; } = new NullFileProvider();
        public string ApplicationName { get; set; } = "Tests";
        public IFileProvider ContentRootFileProvider { get; set; } = new NullFileProvider();
        public string ContentRootPath { get; set; } = string.Empty;
        public string EnvironmentName { get; set; } = "Development";
    }
}

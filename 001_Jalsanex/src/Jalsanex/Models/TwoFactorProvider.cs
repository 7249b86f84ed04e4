/*
 * Adds an authenticator-app two-factor provider for Umbraco users. Setup looks up the user's name,
 * builds a TOTP key URL from it by passing "Jalsanex" and the secret, and returns that URL as a
 * PNG QR code data URL alongside the secret and a spaced text form of it. Validation checks a code
 * against the secret, then uses the app policy cache to refuse the same secret and code pair for
 * 60 seconds, so each accepted code works once.
 */
using System.IO;
using System.Runtime.Serialization;
using OtpNet;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.Security;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;
using Jalsanex.Extensions;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using Microsoft.Extensions.Primitives;
using SkiaSharp;
using SkiaSharp.QrCode;
using SkiaSharp.QrCode.Image;

namespace Jalsanex.Models;

[DataContract]
public sealed class TwoFactorAuthInfo : ISetupTwoFactorModel
{
    [DataMember(Name = "qrCodeSetupImageUrl")]
    public string QrCodeSetupImageUrl { get; set; } = string.Empty;

    [DataMember(Name = "secret")]
    public string Secret { get; set; } = string.Empty;

    /// <summary>
    /// Recomputed from Secret on each read and grouped by InsertSpacesInSequence(4).
    /// </summary>
    [DataMember(Name = "secretCode")]
    public string SecretCode => Secret.GenerateTotpTextCode().InsertSpacesInSequence(4);
}

public sealed class UmbracoUserAppAuthenticator : ITwoFactorProvider
{
    private readonly IUserService _userService;
    private readonly IAppPolicyCache _appPolicyCache;

    public const string Name = "Authenticator App Provider";

    public UmbracoUserAppAuthenticator(
      IUserService userService,
      IAppPolicyCache appPolicyCache)
    {
        _userService = userService;
        _appPolicyCache = appPolicyCache;
    }

    public string ProviderName => Name;

    public async Task<ISetupTwoFactorModel?> GetSetupDataAsync(Guid userOrMemberKey, string secret)
    {
        // A user that cannot be found gives an empty username rather than an error.
        var qrUrl = ((await _userService.GetAsync(userOrMemberKey))?.Username ?? string.Empty).GenerateTotpKeyUrl("Jalsanex", secret);
        var qrData = QRCodeGenerator.CreateQrCode(qrUrl);
        // The QR code is drawn black on white to fill a 256 by 256 canvas and encoded as PNG at
        // quality 100.
        var imageInfo = new SKImageInfo(256, 256);
        using var surface = SKSurface.Create(imageInfo);

        var canvas = surface.Canvas;
        canvas.Clear(SKColors.White);
        var bounds = SKRect.Create(0, 0, imageInfo.Width, imageInfo.Height);

        QRCodeRenderer.Render(canvas, bounds, qrData, SKColors.Black, SKColors.White);

        string qrCodeImageUrl;
        using (var image = surface.Snapshot())
        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
        {
            using var ms = new MemoryStream();
            {
                data.SaveTo(ms);
                ms.Position = 0;
                byte[] bytes = ms.ToArray();
                // The PNG bytes become a base64 data URL that can be used directly as an image
                // source.
                qrCodeImageUrl = "data:image/png;base64," + bytes.ToBase64String();
            }
        }

        return new TwoFactorAuthInfo { QrCodeSetupImageUrl = qrCodeImageUrl, Secret = secret };
    }

    public bool ValidateTwoFactorPIN(string secret, string code)
    {
        var isValid = secret.VerifyTotpCode(code);

        if (!isValid)
        {
            return false;
        }

        // The key pairs a CRC32 of the secret with the code, so the secret itself is not a cache
        // key; a repeat of an accepted code within 60 seconds finds the entry and fails.
        var cacheKey = $"{secret.Crc32()}-{code}";

        if (_appPolicyCache.ItemExists(cacheKey))
        {
            return false;
        }

        // Cache the pin for 1 minute
        _appPolicyCache.InsertCacheItem(cacheKey, () => true, TimeSpan.FromSeconds(60));

        return true;
    }

    /// <summary>
    /// Setup tokens go through the same check, so the token that confirms setup is also marked as
    /// used.
    /// </summary>
    public bool ValidateTwoFactorSetup(string secret, string token) => ValidateTwoFactorPIN(secret, token);
}

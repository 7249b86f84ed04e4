/*
 * Implements Umbraco's ITwoFactorProvider for authenticator apps using TOTP. Setup looks the user
 * up by key and builds an otpauth key URL from the username and secret. That URL is encoded as a
 * QR code, drawn with SkiaSharp on a 256x256 canvas, and returned as a PNG data URI inside a
 * TwoFactorAuthInfo. Both setup tokens and later sign-in PINs are checked by
 * Secrets.VerifyTotpCode against the same secret.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.QrCode;
using Jalsanex.Core.Halide;
using Umbraco.Cms.Core.Models.Membership;
using Umbraco.Cms.Core.Security;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Core.Models
{
    // See https://docs.umbraco.com/umbraco-cms/fundamentals/security/member-identity/2fa
    public class UmbracoUserAppAuthenticator : ITwoFactorProvider
    {
        private readonly IUserService _userService;

        public const string Name = "Authenticator App Provider";

        public UmbracoUserAppAuthenticator(IUserService userService) => _userService = userService;

        public string ProviderName => Name;

        // Generate set-up/config data when the admin sets up the 2FA for a user
        // The UI will use this model
        public Task<object> GetSetupDataAsync(Guid userOrMemberKey, string secret)
        {
            // An unknown key gives null, and the username then falls back to empty, so the key URL
            // is still built but with an empty user name.
            IUser? umbracoUser = _userService.GetByKey(userOrMemberKey);
            string appName = "Jalsanex";
            string userName = umbracoUser?.Username ?? string.Empty;

            // Eg. otpauth://TOTP/Umbraco_Administrator?secret=<secret>&issuer=UmbracoMfaApp
            var keyUrl = Secrets.GenerateTotpKeyUrl(userName, appName, secret, "SHA1", 6, 30);

            // Generate the QR code image
            string svgImageString;
            // ECC level L is the lowest error-correction level, which keeps the symbol for the key
            // URL as sparse as possible.
            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            {
                // Create QR code data
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(
                    keyUrl,
                    ECCLevel.L,
                    false,
                    false,
                    QRCodeGenerator.EciMode.Default,
                    -1,           // Default version
                    4
                );

                var imageInfo = new SKImageInfo(256, 256);
                using (var surface = SKSurface.Create(imageInfo))
                {
                    SKCanvas canvas = surface.Canvas;
                    // Clearing to white first gives the PNG an opaque background behind the black
                    // modules.
                    canvas.Clear(SKColors.White); // Set background color

                    using (var renderer = new SkiaSharp.QrCode.QRCodeRenderer()) // To draw onto a canvas
                    {
                        // The drawing rectangle covers the whole 256x256 surface, so the QR code
                        // fills the image.
                        SKRect drawingArea = SKRect.Create(0, 0, imageInfo.Width, imageInfo.Height);
                        renderer.Render(
                            canvas,
                            drawingArea,
                            qrCodeData,
                            SKColors.Black,
                            SKColors.White,
                            null
                        );
                    }

                    // Snapshot the drawing and encode as PNG
                    using (var image = surface.Snapshot())
                    using (var data = image.Encode(SKEncodedImageFormat.Png, 100)) // 100 = quality for some formats
                    using (var stream = new MemoryStream())
                    {
                        data.SaveTo(stream);
                        stream.Position = 0;

                        byte[] pngBytes = stream.ToArray(); // Get PNG bytes
                        // The Base64 PNG is wrapped as a data URI, so the UI can use it directly
                        // as an image source without a separate request.
                        svgImageString = "data:image/png;base64," + pngBytes.Base64Encode();
                    }
                }
            }

            // Task.FromResult is used because all the work is synchronous. SecretCode on the
            // returned model is derived from Secret when it is read.
            return Task.FromResult<object>(new TwoFactorAuthInfo
            {
                QrCodeSetupImageUrl = svgImageString, // A data:image/png URI
                Secret = secret
            });
        }

        // Validate the code entered by the back-office authenticator app 
        public bool ValidateTwoFactorPIN(string secret, string code) => Secrets.VerifyTotpCode(secret, code);

        /// <summary>
        /// Setup confirmation uses the same TOTP check as sign-in, so a token accepted by one is
        /// accepted by the other.
        /// </summary>
        public bool ValidateTwoFactorSetup(string secret, string token) => ValidateTwoFactorPIN(secret, token);

    }
}

/*
 * Setup data returned to the two-factor UI: the secret, a QR image URL and a readable form of the
 * secret.
 */
using System.Runtime.Serialization;
using Jalsanex.Core.Halide;

namespace Jalsanex.Core.Models
{
	[DataContract]
	public class TwoFactorAuthInfo
	{
		/// <summary>
		/// Computed on every read from Secret and has no setter, so only Secret determines it.
		/// </summary>
		[DataMember(Name = "secretCode")]
		public string SecretCode => Secrets.GenerateTotpTextCode(Secret).InsertSpacesInSequence(4);
		[DataMember(Name = "qrCodeSetupImageUrl")]
		public string QrCodeSetupImageUrl { get; set; } = string.Empty;
		[DataMember(Name = "secret")]
		public string Secret { get; set; } = string.Empty;
	}
}

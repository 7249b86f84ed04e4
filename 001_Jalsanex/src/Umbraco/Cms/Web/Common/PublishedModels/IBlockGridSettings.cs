namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using Umbraco.Cms.Core.Models.PublishedContent;

	// Mixin Content Type with alias "blockGridSettings"
	/// <summary>blockGridSettings</summary>
	public partial interface IBlockGridSettings : IPublishedElement
	{
	}
}

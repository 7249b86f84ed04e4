namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using Umbraco.Cms.Core.Models.PublishedContent;

	// Mixin Content Type with alias "pageMetadata"
	/// <summary>pageMetadata</summary>
	public partial interface IPageMetadata : IPublishedElement
	{
	}
}

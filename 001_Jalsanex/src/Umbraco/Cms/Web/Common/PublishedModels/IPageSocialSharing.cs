namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using Umbraco.Cms.Core.Models.PublishedContent;

	// Mixin Content Type with alias "pageSocialSharing"
	/// <summary>pageSocialSharing</summary>
	public partial interface IPageSocialSharing : IPublishedElement
	{
	}
}

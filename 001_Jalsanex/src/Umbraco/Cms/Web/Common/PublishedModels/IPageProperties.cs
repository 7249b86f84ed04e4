namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using Umbraco.Cms.Core.Models.PublishedContent;

	// Mixin Content Type with alias "pageProperties"
	/// <summary>pageProperties</summary>
	public partial interface IPageProperties : IPublishedElement
	{
	}
}

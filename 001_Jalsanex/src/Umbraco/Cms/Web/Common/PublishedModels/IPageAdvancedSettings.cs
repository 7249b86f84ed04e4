namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using Umbraco.Cms.Core.Models.PublishedContent;

	// Mixin Content Type with alias "pageAdvancedSettings"
	/// <summary>pageAdvancedSettings</summary>
	public partial interface IPageAdvancedSettings : IPublishedElement
	{
	}
}

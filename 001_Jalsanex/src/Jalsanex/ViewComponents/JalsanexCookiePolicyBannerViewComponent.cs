/*
 * Renders the component's default view with the given banner model and returns it as a completed
 * task.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Jalsanex.Models;

namespace Jalsanex.ViewComponents
{
	public sealed class JalsanexCookiePolicyBannerViewComponent : ViewComponent
	{
		public async Task<IViewComponentResult> InvokeAsync(JalsanexCookiePolicyBannerModel model)
		{
			return await Task.FromResult(View(model));
		}
	}
}

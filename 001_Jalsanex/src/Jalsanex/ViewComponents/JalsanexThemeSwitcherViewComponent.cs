/*
 * Renders the component's default view for the theme switcher model and returns it as a completed
 * task.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Jalsanex.Models;

namespace Jalsanex.ViewComponents
{
	public sealed class JalsanexThemeSwitcherViewComponent : ViewComponent
	{
		public async Task<IViewComponentResult> InvokeAsync(JalsanexThemeSwitcherModel model)
		{
			return await Task.FromResult(View(model));
		}
	}
}

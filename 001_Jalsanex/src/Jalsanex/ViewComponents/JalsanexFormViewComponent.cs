/*
 * Renders the component's default view for the given form model and returns it as a completed
 * task.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Jalsanex.Models;

namespace Jalsanex.ViewComponents
{
	public sealed class JalsanexFormViewComponent : ViewComponent
	{
		public async Task<IViewComponentResult> InvokeAsync(JalsanexFormModel model)
		{
			return await Task.FromResult(View(model));
		}
	}
}

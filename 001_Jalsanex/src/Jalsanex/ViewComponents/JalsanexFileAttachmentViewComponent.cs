/*
 * Renders the component's default view for the given attachment model and returns it as a
 * completed task.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Jalsanex.Models;

namespace Jalsanex.ViewComponents
{
	public sealed class JalsanexFileAttachmentViewComponent : ViewComponent
	{
		public async Task<IViewComponentResult> InvokeAsync(JalsanexFileAttachmentModel model)
		{
			return await Task.FromResult(View(model));
		}
	}
}

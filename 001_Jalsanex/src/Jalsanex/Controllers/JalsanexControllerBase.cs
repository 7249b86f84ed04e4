using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Umbraco.Cms.Api.Common.Attributes;
using Umbraco.Cms.Web.Common.Routing;

namespace Jalsanex.Controllers;

/// <summary>
/// Subclasses inherit the back-office route, the access policy and the jalsanex API document from
/// these attributes.
/// </summary>
[ApiController]
[BackOfficeRoute($"jalsanex/api/v{{version:apiVersion}}/jalsanex")]
[Authorize(Policy = $"BackOfficeAccess")]
[MapToApi("jalsanex")]

public class JalsanexControllerBase : ControllerBase
{
    // Everything happens in the attributes ;)
}

/*
 * Looks up document types by key and returns null instead of throwing. A null or empty Guid skips
 * the service, and any exception the service raises is swallowed. The IdCollection overload looks
 * up its first entry, id[0].
 */
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Helpers.Schema.Helpers;

public static class UmbracoSchemaDocumentTypeHelpers
{
    public static IContentType GetDocumentType(this IContentTypeService contentTypeService, Jalsanex.Models.IdCollection id)
    {
        return contentTypeService.GetDocumentType(id[0]);
    }

    public static IContentType GetDocumentType(this IContentTypeService contentTypeService, Guid? key)
    {
        IContentType result = null;

        try
        {
            if (key.HasValue)
            {
                if (key != Guid.Empty)
                {
                    result = contentTypeService.Get(key.Value);
                }
            }
        }
        catch
        {
            // do nothing
        }

        return result;
    }
}

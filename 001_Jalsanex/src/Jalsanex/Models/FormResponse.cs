/*
 * A REST response that starts as status OK, with details "OK" and an empty field list to fill.
 */
using System.Collections.Generic;
using System.Net;

namespace Jalsanex.Models;

public sealed class FormResponse : RestResponseBase
{
    public FormResponse()
    {
        StatusCode = HttpStatusCode.OK;
        Details = "OK";
        Fields = new List<FormResponseItemModel>();
    }

    public List<FormResponseItemModel> Fields { get; }
}

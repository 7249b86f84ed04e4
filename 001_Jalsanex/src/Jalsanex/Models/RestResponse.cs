/*
 * Paged REST response envelope holding status, details, search term, page, clamped page size,
 * total, items and a hash. Returned and Pages are derived from the other values.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.Json.Serialization;
using Jalsanex.Core.Halide;

namespace Jalsanex.Models
{
	///<summary>
	/// Standardized method for returning a REST response, compatible with Not Found and Error too!
	///</summary>
	public class RestResponse
	{
		private int _perpage = 25;

		public RestResponse()
		{
			StatusCode = HttpStatusCode.OK;
			Details = string.Empty;
			Search = string.Empty;
			Hash = "0";
			Page = 1;
			Total = 0;
			Items = new List<object>();
		}


		public string Search { get; set; }
		public HttpStatusCode StatusCode { get; set; }
		public string Details { get; set; }
		public int Page { get; set; }

		public int PerPage
		{
			// Stored values above 250 read as 250, and zero or negative values read as 25. The
			// field itself keeps the raw value that was set.
			get => _perpage > 0
				? _perpage <= 250
					? _perpage
					: 250 // max of 250
				: 25; // default of 25
			set => _perpage = value;
		}

		public int Total { get; set; }
		public int Returned => Items.Count;
		public int Pages
		{
			get
			{
				var r = 1;

				// This is ceiling division. For example, Total 51 with PerPage 25 gives 2 + 1 = 3
				// pages, while totals from 0 up to PerPage give 1.
				if (PerPage > 0 && Total > 0 && Total > PerPage)
					r = (Total / PerPage) + ((Total % PerPage) > 0 ? 1 : 0);

				return r;
			}
		}
		public string Hash { get; set; }

		public List<object> Items { get; }
	}
}

/*
 * Holds one page of results for a REST reply, together with the paging figures a client needs: the
 * requested page, the page size, the total match count, the number returned and the derived page
 * count.
 */
using System.Collections.Generic;
using System.Net;

namespace Jalsanex.Core.Models
{
    public class RestResponse
    {
        int _perpage = 25;

        public RestResponse()
        {
            StatusCode = HttpStatusCode.OK;
            Details = string.Empty;
            Search = string.Empty;
            Hash = "0";
            Page = 1;
            Total = 0;
            Items = new List<dynamic>();
        }

        public string Search { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public string Details { get; set; }

        public int Page { get; set; }

        public int PerPage
        {
            get
            {
                // Zero or negative sizes fall back to 25, and anything above 250 is capped. The
                // setter stores the raw value, so setting 1000 reads back as 250.
                if (_perpage <= 0) return 25;
                return (_perpage > 250) ? 250 : _perpage;
            }
            set
            {
                _perpage = value;
            }
        }

        public int Total { get; set; }

        public int Returned
        {
            get { return Items.Count; }
        }

        public int Pages
        {
            get
            {
                var _pages = 1;
                if (PerPage > 0 && Total > 0 && Total > PerPage)
                {
                    // Ceiling division: Total 51 and PerPage 25 give 2 + 1 = 3 pages; a zero total
                    // or one that fits in a single page stays at 1.
                    _pages = (Total / PerPage) + ((Total % PerPage) > 0 ? 1 : 0);
                }
                return _pages;
            }
        }

        public string Hash { get; set; }

        public List<dynamic> Items { get; }
    }
}

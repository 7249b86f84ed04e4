/*
 * Holds a start and end date; nothing enforces their order.
 */
using System;

namespace Jalsanex.Core.Halide
{
	public struct DateRangeStruct
    {
        public DateTime StartDate;
        public DateTime EndDate;
    }
}

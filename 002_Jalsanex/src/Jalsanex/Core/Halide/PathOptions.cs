/*
 * Flag values are distinct bits, so they combine with bitwise OR; None is zero.
 */
using System;

namespace Jalsanex.Core.Halide
{
	[Flags]
    public enum PathOptions : byte
    {
        None = 0,
        Path = 1,
        Hidden = 2,
        System = 4
    }
}

/*
 * Flag set whose values combine bitwise: Test | Write gives 3, None is 0.
 */
using System;

namespace Fusion.Graphics {
    [Flags]
    public enum Depth {
        None    = 0,
        Test    = 1,
        Write   = 2,
    }
}

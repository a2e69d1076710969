/*
 * Key-value store adding a Recover flag readable from any thread.
 */
using System;

namespace Fusion {
    public interface IRecovery : IKeyValueStore {
        [Threading( "This property can be used from any thread.")]
        Boolean Recover { get; }
    }
}

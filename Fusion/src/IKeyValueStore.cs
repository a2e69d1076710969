/*
 * String-keyed store of String values with an indexer, Count and Keys.
 */
using System;
using System.Collections.Generic;

namespace Fusion {
    public interface IKeyValueStore {
        String this[ String key] { get; set; }
        Int32 Count { get; }
        IEnumerable<String> Keys { get; }
    }
}

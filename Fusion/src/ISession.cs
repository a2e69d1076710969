/*
 * Names a session as a key-value store, adding no members of its own.
 */
using System;

namespace Fusion {
    public interface ISession : IKeyValueStore {
    }
}

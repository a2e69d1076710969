/*
 * Application settings as a key-value store with typed properties for exception handling,
 * localization mode, culture, theme, message logging, recovery and restart, single-instance mode,
 * window ghosting and the feature folder. Every typed property is read-write and marked usable
 * from any thread, while the indexer, Count and Keys inherited from IKeyValueStore carry no
 * threading attribute.
 */
using System;

namespace Fusion {
    public interface ISettings : IKeyValueStore {
        [Threading( "This property can be used from any thread.")]
        Boolean EnableExceptionHandling { get; set; }
        [Threading( "This property can be used from any thread.")]
        LocalizationMode LocalizationMode { get; set; }
        [Threading( "This property can be used from any thread.")]
        String Culture { get; set; }
        [Threading( "This property can be used from any thread.")]
        String Theme { get; set; }
        [Threading( "This property can be used from any thread.")]
        Boolean EnableMessageLogging { get; set; }
        [Threading( "This property can be used from any thread.")]
        Boolean EnableRecoveryAndRestart { get; set; }
        [Threading( "This property can be used from any thread.")]
        Boolean EnableSingleInstanceMode { get; set; }
        [Threading( "This property can be used from any thread.")]
        Boolean EnableWindowGhosting { get; set; }
        [Threading( "This property can be used from any thread.")]
        String FeatureFolder { get; set; }
    }
}

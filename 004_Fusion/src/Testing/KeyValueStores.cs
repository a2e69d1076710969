using System.Collections.Generic;

namespace Fusion.Testing
{
   /// <summary>
   /// In-memory key/value store of the testing host. Values read back as written, a key never
   /// written reads as null, and writing null removes the key, as in the App's stores.
   /// </summary>
   public abstract class KeyValueStore : IKeyValueStore
   {
      private readonly Dictionary<string, string> values = new Dictionary<string, string>();

      public string this[string key]
      {
         get
         {
            return key != null ? values.GetValueOrDefault(key) : null;
         }
         set
         {
            if (key == null) return;
            if (value != null) values[key] = value; else values.Remove(key);
         }
      }

      public int Count
      {
         get { return values.Count; }
      }

      public IEnumerable<string> Keys
      {
         get { return values.Keys; }
      }
   }

   /// <summary>
   /// Settings of the testing host; the typed settings are plain properties.
   /// </summary>
   public class Settings : KeyValueStore, ISettings
   {
      public Settings()
      {
         Culture = "en-US";
         Theme = "Generic";
      }

      public bool EnableExceptionHandling { get; set; }
      public LocalizationMode LocalizationMode { get; set; }
      public string Culture { get; set; }
      public string Theme { get; set; }
      public bool EnableMessageLogging { get; set; }
      public bool EnableRecoveryAndRestart { get; set; }
      public bool EnableSingleInstanceMode { get; set; }
      public bool EnableWindowGhosting { get; set; }
      public string FeatureFolder { get; set; }
   }

   /// <summary>
   /// Recovery store of the testing host; set Recover to play a restarted process.
   /// </summary>
   public class Recovery : KeyValueStore, IRecovery
   {
      public bool Recover { get; set; }
   }

   /// <summary>
   /// Session store of the testing host.
   /// </summary>
   public class Session : KeyValueStore, ISession
   {
   }
}

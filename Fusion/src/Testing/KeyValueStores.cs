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
   /// Settings of the testing host; each typed setting is the value stored under its name, parsed
   /// as the App's settings store does, with the testing host's default when the key is missing.
   /// </summary>
   public class Settings : KeyValueStore, ISettings
   {
      public bool EnableExceptionHandling
      {
         get { return Extensions.ParseAsBoolean(this["EnableExceptionHandling"], false); }
         set { this["EnableExceptionHandling"] = value.ToString(); }
      }

      public LocalizationMode LocalizationMode
      {
         get { return Extensions.ParseAsEnum(this["LocalizationMode"], LocalizationMode.Normal); }
         set { this["LocalizationMode"] = value.ToString(); }
      }

      public string Culture
      {
         get { return this["Culture"] ?? "en-US"; }
         set { this["Culture"] = value; }
      }

      public string Theme
      {
         get { return this["Theme"] ?? "Generic"; }
         set { this["Theme"] = value; }
      }

      public bool EnableMessageLogging
      {
         get { return Extensions.ParseAsBoolean(this["EnableMessageLogging"], false); }
         set { this["EnableMessageLogging"] = value.ToString(); }
      }

      public bool EnableRecoveryAndRestart
      {
         get { return Extensions.ParseAsBoolean(this["EnableRecoveryAndRestart"], false); }
         set { this["EnableRecoveryAndRestart"] = value.ToString(); }
      }

      public bool EnableSingleInstanceMode
      {
         get { return Extensions.ParseAsBoolean(this["EnableSingleInstanceMode"], false); }
         set { this["EnableSingleInstanceMode"] = value.ToString(); }
      }

      public bool EnableWindowGhosting
      {
         get { return Extensions.ParseAsBoolean(this["EnableWindowGhosting"], false); }
         set { this["EnableWindowGhosting"] = value.ToString(); }
      }

      public string FeatureFolder
      {
         get { return this["FeatureFolder"]; }
         set { this["FeatureFolder"] = value; }
      }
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

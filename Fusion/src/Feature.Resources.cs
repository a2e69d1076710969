/*
 * Attributes that name the resource dictionaries of an App or a feature class. LoadResources reads
 * them from the owner's runtime type and loads ResourcePath from the owner's own assembly. Culture
 * and Theme narrow an attribute to an active culture prefix or an exact theme; without either it
 * applies always. The four kinds are merged in the order shared, localized, theme, formatted.
 */
namespace Fusion {
  using System;

  public abstract partial class App {
    /// <summary>
    /// Names one resource dictionary of the class it marks.
    /// </summary>
    public abstract class ResourcesAttribute : Attribute {
      protected ResourcesAttribute(string resourcePath) {
        this.ResourcePath = resourcePath;
      }

      /// <summary>
      /// Gets the path of the dictionary within the owner's assembly, e.g. "Resources/Shared.xaml".
      /// </summary>
      public string ResourcePath {
        get;
        private set;
      }

      /// <summary>
      /// Gets or sets the culture, e.g. "en" or "en-US", or null for all cultures.
      /// </summary>
      public string Culture {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the theme, e.g. "Cloud", or null for all themes.
      /// </summary>
      public string Theme {
        get;
        set;
      }
    }

    /// <summary>
    /// Resources for all languages and themes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class SharedResourcesAttribute : ResourcesAttribute {
      public SharedResourcesAttribute(string resourcePath)
        : base(resourcePath) {
      }
    }

    /// <summary>
    /// Localized resources; their strings follow the localization mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class LocalizedResourcesAttribute : ResourcesAttribute {
      public LocalizedResourcesAttribute(string resourcePath)
        : base(resourcePath) {
      }
    }

    /// <summary>
    /// Theme-specific resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ThemeResourcesAttribute : ResourcesAttribute {
      public ThemeResourcesAttribute(string resourcePath)
        : base(resourcePath) {
      }
    }

    /// <summary>
    /// Resources whose strings may refer to other resources as "{Key}".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class FormattedResourcesAttribute : ResourcesAttribute {
      public FormattedResourcesAttribute(string resourcePath)
        : base(resourcePath) {
      }
    }
  }
}

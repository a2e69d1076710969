/*
 * Where WPF finds the default styles of this assembly's controls: no theme-specific dictionaries,
 * and the generic one, Themes/Generic.xaml, in this assembly.
 */
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

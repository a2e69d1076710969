/*
 * Base class for every page hosted by NavigationController. Animate tells the controller whether
 * to slide, and the header properties carry text and a geometry key for the header.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Fusion.UI
{
	public abstract class NavigationPage : UserControl
	{
		#region Animate DP
		/// <summary>
		/// Defaults to true. It is read on the incoming page when navigating forward and on the
		/// leaving page when navigating back.
		/// </summary>
		public static readonly System.Windows.DependencyProperty AnimateProperty = System.Windows.DependencyProperty.Register( "Animate", typeof( bool ), typeof( NavigationPage ),
			new System.Windows.PropertyMetadata( true ) );

		[Category( "Common" )]
		public bool Animate
		{
			get { return ( bool )GetValue( AnimateProperty ); }
			set { SetValue( AnimateProperty, value ); }
		}
		#endregion
		#region HeaderText DP
		public static readonly System.Windows.DependencyProperty HeaderTextProperty = System.Windows.DependencyProperty.Register( "HeaderText", typeof( string ), typeof( NavigationPage ),
			new System.Windows.PropertyMetadata( string.Empty ) );

		[Category( "Common" )]
		public string HeaderText
		{
			get { return ( string )GetValue( HeaderTextProperty ); }
			// SetCurrentValue changes the value without removing a binding or style value already
			// set on the property, unlike SetValue.
			set { this.SetCurrentValue( HeaderTextProperty, value ); }
		}
		#endregion
		#region HeaderGeometryKey DP
		public static readonly System.Windows.DependencyProperty HeaderGeometryKeyProperty = System.Windows.DependencyProperty.Register( "HeaderGeometryKey", typeof( string ), typeof( NavigationPage ),
			new System.Windows.PropertyMetadata( string.Empty ) );

		[Category( "Common" )]
		public string HeaderGeometryKey
		{
			get { return ( string )GetValue( HeaderGeometryKeyProperty ); }
			set { this.SetCurrentValue( HeaderGeometryKeyProperty, value ); }
		}
		#endregion
	}
}

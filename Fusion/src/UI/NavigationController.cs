/*
 * Shows one NavigationPage at a time and keeps a history stack of earlier pages, all created by
 * view name through App.Current.CreateView. Navigate pushes the current page and shows a new one,
 * NavigateBack pops, and NavigateHome shows the home view with an empty history. When a page whose
 * DataContext is a NavigationViewModel becomes current, its model gets Navigation set to this
 * controller and NavigatingHere called; it can refuse to be left through NavigatingBack. During a
 * transition, the other page is exposed as NextPage with a SlideDirection for AnimationDelay, and
 * both are cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Fusion.UI
{
	[TemplatePart( Name = PartButton, Type = typeof( Button ) )]
	public sealed class NavigationController : System.Windows.Controls.ContentControl, INavigationController
	{
		public const string PartButton = "PART_Button";

		public static readonly TimeSpan AnimationDelay = TimeSpan.Parse( "0:0:0.3" );

		static NavigationController()
		{
			DefaultStyleKeyProperty.OverrideMetadata( typeof( NavigationController ), new FrameworkPropertyMetadata( typeof( NavigationController ) ) );
		}

		#region HomeViewName dependency property (System.String)
		public static readonly DependencyProperty HomeViewNameProperty = DependencyProperty.Register( "HomeViewName", typeof( string ), typeof( NavigationController ),
			new PropertyMetadata( string.Empty, OnHomeViewChanged ) );

		[Category( "UI Composition" )]
		public string HomeViewName
		{
			get { return ( string )GetValue( HomeViewNameProperty ); }
			set { SetValue( HomeViewNameProperty, value ); }
		}
		#endregion
		#region HomeViewParameter dependency property (System.Object)
		/// <summary>
		/// The default is a fresh object that NavigateHome compares by reference. An unset
		/// parameter therefore reaches the home view as null, and an explicit value, including
		/// null, is passed through.
		/// </summary>
		public static readonly DependencyProperty HomeViewParameterProperty = DependencyProperty.Register( "HomeViewParameter", typeof( object ), typeof( NavigationController ),
			new PropertyMetadata( new object(), OnHomeViewChanged ) );

		[Category( "UI Composition" )]
		public object HomeViewParameter
		{
			get { return GetValue( HomeViewParameterProperty ); }
			set { SetValue( HomeViewParameterProperty, value ); }
		}
		#endregion
		#region CanNavigateBack read-only dependency property (System.Boolean)
		/// <summary>
		/// True exactly when the history stack holds at least one page. NavigateBack does nothing
		/// while it is false.
		/// </summary>
		private static readonly DependencyPropertyKey CanNavigateBackPropertyKey = DependencyProperty.RegisterReadOnly( "CanNavigateBack", typeof( bool ), typeof( NavigationController ),
			new PropertyMetadata( false ) );

		public static readonly DependencyProperty CanNavigateBackProperty = CanNavigateBackPropertyKey.DependencyProperty;

		public bool CanNavigateBack
		{
			get { return ( bool )GetValue( CanNavigateBackProperty ); }
			private set { SetValue( CanNavigateBackPropertyKey, value ); }
		}
		#endregion
		#region SlideDirection read-only dependency property (NavigationSlideDirection)
		private static readonly DependencyPropertyKey SlideDirectionPropertyKey = DependencyProperty.RegisterReadOnly( "SlideDirection", typeof( NavigationSlideDirection ), typeof( NavigationController ),
			new PropertyMetadata( NavigationSlideDirection.None ) );

		public static readonly DependencyProperty SlideDirectionProperty = SlideDirectionPropertyKey.DependencyProperty;

		public NavigationSlideDirection SlideDirection
		{
			get { return ( NavigationSlideDirection )GetValue( SlideDirectionProperty ); }
			private set { SetValue( SlideDirectionPropertyKey, value ); }
		}
		#endregion
		#region CurrentPage read-only dependency property (NavigationPage)
		private static readonly DependencyPropertyKey CurrentPagePropertyKey = DependencyProperty.RegisterReadOnly( "CurrentPage", typeof( NavigationPage ), typeof( NavigationController ),
			new PropertyMetadata() );

		public static readonly DependencyProperty CurrentPageProperty = CurrentPagePropertyKey.DependencyProperty;

		public NavigationPage CurrentPage
		{
			get { return ( NavigationPage )GetValue( CurrentPageProperty ); }
			private set { SetValue( CurrentPagePropertyKey, value ); }
		}
		#endregion
		#region NextPage read-only dependency property (NavigationPage)
		/// <summary>
		/// When moving forward, this is the incoming page before it becomes current. When moving
		/// back, it is the outgoing page after CurrentPage has switched. It is null outside a
		/// transition.
		/// </summary>
		private static readonly DependencyPropertyKey NextPagePropertyKey = DependencyProperty.RegisterReadOnly( "NextPage", typeof( NavigationPage ), typeof( NavigationController ),
			new PropertyMetadata() );

		public static readonly DependencyProperty NextPageProperty = NextPagePropertyKey.DependencyProperty;

		public NavigationPage NextPage
		{
			get { return ( NavigationPage )GetValue( NextPageProperty ); }
			private set { SetValue( NextPagePropertyKey, value ); }
		}
		#endregion

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Skipped in the designer, so no views are created there. Otherwise the template's
			// back button is hooked to NavigateBack and the home view is loaded.
			if ( !DesignerProperties.GetIsInDesignMode( this ) )
			{
				this.TemplatedPart<Button>( PartButton, button =>
				{
					button.Click += ( s, e ) => NavigateBack();
				} );
				NavigateHome();
			}
		}

		/// <summary>
		/// async void returns to the caller at the first await, so the page switch completes later
		/// and callers cannot wait for it.
		/// </summary>
		public async void Navigate( string viewName, object parameter )
		{
			var page = CreatePage( viewName, parameter );
			if ( page != null )
			{
				var model = page.DataContext as NavigationViewModel;
				if ( model != null )
				{
					model.Navigation = this;
					model.NavigatingHere();
				}
				// The page being left, if any, goes onto the history before the switch. CurrentPage
				// stays the old page while the animation runs.
				if ( CurrentPage != null )
				{
					pages.Push( CurrentPage );
				}
				if ( page.Animate )
				{
					NextPage = page;
					SlideDirection = NavigationSlideDirection.RightToLeft;
					await Task.Delay( AnimationDelay );
					NextPage = null;
				}
				CurrentPage = page;
				CanNavigateBack = pages.Count > 0;
				// Clearing returns SlideDirection to None and NextPage to null. The forced
				// layout pass sizes the new page at once.
				ClearValue( SlideDirectionPropertyKey );
				ClearValue( NextPagePropertyKey );
				InvalidateMeasure();
				InvalidateArrange();
				UpdateLayout();
			}
		}

		public async void NavigateBack()
		{
			if ( CanNavigateBack )
			{
				var model = CurrentPage.DataContext as NavigationViewModel;
				if ( model != null )
				{
					// A false result cancels the navigation with the history and current page
					// untouched. Otherwise the leaving model is detached from this controller.
					if ( !model.NavigatingBack() )
					{
						return;
					}
					model.Navigation = null;
				}
				// Peek reads the page to restore without removing it; the pop follows once
				// that page's model has been notified.
				model = pages.Peek().DataContext as NavigationViewModel;
				if ( model != null )
				{
					model.Navigation = this;
					model.NavigatingHere();
				}
				var lastPage = CurrentPage;
				CurrentPage = pages.Pop();
				CanNavigateBack = pages.Count > 0;
				// The leaving page's Animate decides whether to slide, not the restored page's.
				// Unlike Navigate, CurrentPage has already switched during the delay.
				if ( lastPage.Animate )
				{
					NextPage = lastPage;
					SlideDirection = NavigationSlideDirection.LeftToRight;
					await Task.Delay( AnimationDelay );
					NextPage = null;
				}
				ClearValue( SlideDirectionPropertyKey );
				ClearValue( NextPagePropertyKey );
				InvalidateMeasure();
				InvalidateArrange();
				UpdateLayout();
			}
		}

		public void NavigateHome()
		{
			var expression = GetBindingExpression( HomeViewParameterProperty );
			// Navigates only when HomeViewParameter is unbound or its binding has resolved, so an
			// unresolved binding never opens home with a placeholder parameter.
			if ( expression == null || expression.Status == BindingStatus.Active )
			{
				object parameter = HomeViewParameter;
				if ( parameter == HomeViewParameterProperty.DefaultMetadata.DefaultValue )
				{
					parameter = null;
				}
				var page = CreatePage( HomeViewName, parameter );
				if ( page != null )
				{
					var model = page.DataContext as NavigationViewModel;
					if ( model != null )
					{
						model.Navigation = this;
						model.NavigatingHere();
					}
					// Home replaces the whole history, so CanNavigateBack becomes false, and no
					// animation runs.
					pages.Clear();
					CurrentPage = page;
					CanNavigateBack = pages.Count > 0;
					ClearValue( SlideDirectionPropertyKey );
					ClearValue( NextPagePropertyKey );
					InvalidateMeasure();
					InvalidateArrange();
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Returns null when no view is created or the view is not a NavigationPage. Every caller
		/// then leaves the current page and history unchanged.
		/// </summary>
		private static NavigationPage CreatePage( string viewName, object parameter )
		{
			var view = App.Current.CreateView( viewName, parameter );
			if ( view != null )
			{
				if ( view is NavigationPage )
				{
					return view as NavigationPage;
				}
				Trace.TraceError( "The view '{0}' is not derived from NavigationPage.", view.GetType() );
			}
			return null;
		}

		private readonly Stack<NavigationPage> pages = new Stack<NavigationPage>();

		/// <summary>
		/// Reacts only after initialization and outside the designer. Values set while loading
		/// leave the first home navigation to OnApplyTemplate.
		/// </summary>
		private static void OnHomeViewChanged( DependencyObject source, DependencyPropertyChangedEventArgs e )
		{
			var navigation = source as NavigationController;
			if ( navigation != null )
			{
				if ( navigation.IsInitialized )
				{
					if ( !DesignerProperties.GetIsInDesignMode( navigation ) )
					{
						navigation.NavigateHome();
					}
				}
			}
		}
	}
}

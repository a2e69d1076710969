using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// Provides panels for use with other features.
    /// Clients should use the <see cref="PublishedViewAttribute"/> to expose panels and tools for use.
    /// Publishing a view with LayoutPanel specified will make it available for layout panels
    /// such as the Right, Left, Top, Bottom and Panel Selector. The layout panels can be
    /// arranged using drag and drop, position and order are persistent across sessions within
    /// the current Fusion environment.
    /// </summary>
    public sealed class PanelsFeature: App.Feature
    {
        /// <summary>
        /// Gets whether visible panels are restored when the panels feature is started.
        /// </summary>
        public static bool PersistPanelLayout
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets whether visible panels are hidden during the initial layout.
        /// </summary>
        public static bool HidePanelsOnStartUp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets whether visible panels are shown as floating windows when the panels
        /// feature is started.
        /// </summary>
        public static bool FloatPanelsOnStartUp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="PanelSelectorNavigationAction"/>
        /// </summary>
        public static PanelSelectorNavigationAction PanelSelectorNavigationAction
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the <see cref="PanelCloseAction"/>
        /// </summary>
        public static PanelCloseAction PanelCloseAction
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the names of the visible panels
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Gets the names of the visible panels")]
        public IEnumerable<string> Panels_GetVisible()
        {
            EnsureInitialized();
            return contentPanels.Values.Where(p => p.IsVisible).Select(p => p.ViewName).ToArray();
        }

        /// <summary>
        /// Resets the panel layout to the startup configuration
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Resets the panel layout to the startup configuration")]
        public void Panels_ResetLayout()
        {
            EnsureInitialized();
            LoadPanelLayout();
        }

        /// <summary>
        /// Resets the panel layout to the startup configuration
        /// </summary>
        /// <param name="ignorePersistentState">Controls whether persisted panel positions are ignored</param>
        [PublishedMethod(InvokeIn.UI, Documentation = "Resets the panel layout to the startup configuration")]
        public void Panels_ResetLayout(bool ignorePersistentState)
        {
            EnsureInitialized();
            LoadPanelLayout(ignorePersistentState);
        }

        /// <summary>
        /// Shows a panel at the specified location. If location is null, uses the default location
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Shows a panel at the specified location. If location is null, uses the default location")]
        public void Panels_Show(string viewName, string location = null)
        {
            ShowPanel(viewName, location);
        }

        /// <summary>
        /// Shows a panel at the specified location. If location is null, uses the default location
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Shows a panel at the specified location. If location is null, uses the default location")]
        public void Panels_Show(string viewName, string location = null, bool showWithOthers = false)
        {
            ShowPanel(viewName, location, showWithOthers);
        }

        /// <summary>
        /// Hides a panel
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides a panel")]
        public void Panels_Hide(string viewName)
        {
            if(viewName == null) throw new ArgumentNullException("viewName");
            EnsureInitialized();

            var panel = contentPanels.GetValueOrDefault(viewName);
            if(panel != null)
                panel.Hide();
        }

        /// <summary>
        /// Hides all panels
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all panels")]
        public void Panels_HideAll()
        {
            EnsureInitialized();
            contentPanels.Values.ForEach(p => p.Hide());
        }

        /// <summary>
        /// Hides all the attached panels
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all the attached panels")]
        public void Panels_HideAttached()
        {
            EnsureInitialized();
            contentPanels.Values.ForEach(p => p.HideAttached());
        }

        /// <summary>
        /// Hides all the detached panels
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all the detached panels")]
        public void Panels_HideDetached()
        {
            EnsureInitialized();
            contentPanels.Values.ForEach(p => p.HideDetached());
        }

        /// <summary>
        /// Hides all attached panels at the specified location
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all attached panels at the specified location")]
        public void Panels_HideLocation(string location)
        {
            SetLayoutPanelVisibility(location, false);
        }

        /// <summary>
        /// Shows all attached panels at the specified location
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Shows all attached panels at the specified location")]
        public void Panels_ShowLocation(string location)
        {
            SetLayoutPanelVisibility(location, true);
        }

        /// <summary>
        /// Hides all attached the panels at all locations
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all attached the panels at all locations")]
        public void Panels_HideAllLocations()
        {
            SetLayoutPanelVisibility(null, false);
        }

        /// <summary>
        /// Shows all attached the panels at all locations
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Shows all attached the panels at all locations")]
        public void Panels_ShowAllLocations()
        {
            SetLayoutPanelVisibility(null, true);
        }

        /// <summary>
        /// Gets whether the panel is enabled
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Gets whether a panel is enabled")]
        public bool Panels_GetIsEnabled(string viewName)
        {
            if(viewName == null) throw new ArgumentNullException("viewName");
            EnsureInitialized();
            var panel = contentPanels.GetValueOrDefault(viewName);
            return panel != null && panel.IsContentEnabled;
        }

        /// <summary>
        /// Sets whether the panel is enabled
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Sets whether a panel is enabled")]
        public void Panels_SetIsEnabled(string viewName, bool enabled)
        {
            if(viewName == null) throw new ArgumentNullException("viewName");
            EnsureInitialized();
            var panel = contentPanels.GetValueOrDefault(viewName);
            if(panel != null)
                panel.IsContentEnabled = enabled;
        }

        /// <summary>
        /// Gets whether the tab is visible
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Gets whether a tab is visible")]
        public bool Panels_GetIsTabVisible(string viewName)
        {
            if(viewName == null) throw new ArgumentNullException("viewName");
            EnsureInitialized();
            var panel = contentPanels.GetValueOrDefault(viewName);
            return panel != null && panel.IsTabVisible;
        }

        /// <summary>
        /// Sets whether the tab is visible
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Sets whether a tab is visible")]
        public void Panels_SetIsTabVisible(string viewName, bool tabVisible)
        {
            if(viewName == null) throw new ArgumentNullException("viewName");
            EnsureInitialized();
            var panel = contentPanels.GetValueOrDefault(viewName);
            if(panel != null)
                panel.IsTabVisible = tabVisible;
        }

        /// <summary>
        /// Shows the named panel at the specified location.
        /// </summary>
        /// <param name="viewName">Name of the panel view.</param>
        /// <param name="location">Location of the panel. If null, uses the default location.</param>
        /// <param name="showWithOthers">True to show with others in current layout panel.</param>
        private void ShowPanel(string viewName, string location = null, bool? showWithOthers = null)
        {
            if(viewName == null) throw new ArgumentNullException("viewName");
            EnsureInitialized();

            var panel = contentPanels.GetValueOrDefault(viewName);
            if(panel != null)
            {
                LayoutPanelViewModel layoutPanelViewModel = null;
                if(panel.IsFloating && panel.IsWindowBoundsValid)
                {
                    panel.Float(false);
                }
                else
                {
                    if(!showWithOthers.HasValue)
                        showWithOthers = PanelSelectorNavigationAction == PanelSelectorNavigationAction.ToggleVisibility;
                    if(!string.IsNullOrEmpty(location) && layoutPanels.ContainsKey(location))
                    {
                        layoutPanelViewModel = GetLayoutPanel(location);
                        panel.ShowInLayoutPanel(layoutPanelViewModel, showWithOthers.Value);
                    }
                    else
                    {
                        layoutPanelViewModel = GetLayoutPanel(panel.Location);
                        panel.Show(layoutPanelViewModel, showWithOthers.Value);
                    }
                }
                if(layoutPanelViewModel != null)
                    layoutPanelViewModel.IsVisible = true;
            }
        }

        public override void Stopping(CancelEventArgs stopping)
        {
            SavePanelLayout();
        }

        [PublishedView("Panels.LeftPanels", ViewType = typeof(LeftPanelsView), Documentation = "Docking area for the left window edge")]
        [PublishedView("Panels.RightPanels", ViewType = typeof(RightPanelsView), Documentation = "Docking area for the right window edge")]
        [PublishedView("Panels.TopPanels", ViewType = typeof(TopPanelsView), Documentation = "Docking area for the top window edge")]
        [PublishedView("Panels.BottomPanels", ViewType = typeof(BottomPanelsView), Documentation = "Docking area for the bottom window edge")]
        [PublishedView("Panels.HorizontalPanels", ViewType = typeof(BottomPanelsView), Documentation = "DEPRECATED! Alias for Panels.BottomPanels")]
        [PublishedView("Panels.VerticalPanels", ViewType = typeof(RightPanelsView), Documentation = "DEPRECATED! Alias for Panels.RightPanels")]
        public ViewModel CreatePanels(object parameter)
        {
            EnsureInitialized();

            string location = parameter as string;
            if(String.IsNullOrEmpty(location))
                throw new ArgumentException("Location cannot be null or an empty string.", "parameter");
            // NOTE: Locations are generally derived from LayoutAnchorable.ContentId property values which
            // must be unique (for serialization purposes).
            // However, PanelsFeature does not support declaring a layout panel without the other panel being a
            // member of that layout panel, so this should not be a concern.
            return GetLayoutPanel(location);
        }

        [PublishedView("Panels.PanelSelector", ViewType = typeof(PanelSelector), Documentation = "Panel selector for the right window edge")]
        public ViewModel CreatePanelSelector(object parameter)
        {
            EnsureInitialized();

            return new PanelSelectorViewModel(contentPanels, layoutPanels,
                parameter as string, Host.Settings["Panels.LayoutPanelVisibilityToggleMode"]
                    .ParseAsEnum(LayoutPanelVisibilityToggleMode.SelectedOnly));
        }

        private void EnsureInitialized()
        {
            if(initialized)
                return;

            PersistPanelLayout = Host.Settings["Panels.PersistPanelLayout"].ParseAsBoolean(true);
            HidePanelsOnStartUp = Host.Settings["Panels.HidePanelsOnStartUp"].ParseAsBoolean(false);
            FloatPanelsOnStartUp = Host.Settings["Panels.FloatPanelsOnStartUp"].ParseAsBoolean(false);
            PanelSelectorNavigationAction = Host.Settings["Panels.PanelSelectorNavigationAction"]
                .ParseAsEnum(PanelSelectorNavigationAction.Replace);
            PanelCloseAction = Host.Settings["Panels.PanelCloseAction"]
                .ParseAsEnum(PanelCloseAction.Close);

            try
            {
                // populate the panels
                var publishedViews = Host.UI.PublishedViews.Where(publishedView => publishedView.GetMetadata<string>("Panel.Location", null) != null);
                foreach(PublishedViewInfo publishedView in publishedViews)
                {
                    var view = App.Current.CreateView(publishedView.ViewName, null);
                    if(view == null)
                        continue;

                    contentPanels.Add(publishedView.ViewName, new ContentPanel(Host, publishedView, view));
                }

                // preemptively create all the layout panels
                foreach(var contentPanel in contentPanels.Values)
                    GetLayoutPanel(contentPanel.Location);

                // initialize the layout
                LoadPanelLayout();

                Host.Invoke((Panels_Loaded method) => method(contentPanels.Values));
            }
            finally
            {
                initialized = true;
            }
        }

        private LayoutPanelViewModel GetLayoutPanel(string location)
        {
            // the location can be any arbitrary id
            return layoutPanels.GetOrAdd(location, _ => new LayoutPanelViewModel());
        }

        private void SetLayoutPanelVisibility(string location, bool isVisible)
        {
            EnsureInitialized();

            if(location != null)
            {
                if(layoutPanels.ContainsKey(location))
                    layoutPanels[location].IsVisible = isVisible;
            }
            else
            {
                layoutPanels.Values.ForEach(i => i.IsVisible = isVisible);
            }
        }

        private void LoadPanelLayout(bool ignorePersistentState = false)
        {
            // reset panels, layout panel size and visibility
            contentPanels.Values.ForEach(i => i.Reset());
            foreach(var layoutPanelViewModel in layoutPanels.Values)
            {
                layoutPanelViewModel.RemoveAll();
                layoutPanelViewModel.FixedSize = Double.NaN;
                // hide all layout panels if configured to do so on start up
                layoutPanelViewModel.IsVisible = !HidePanelsOnStartUp;
            }

            // using layout panel / content panel concept to keep track of visible items
            var visiblePanels = new HashSet<ContentPanel>();

            var layout =
                from key in Host.Settings.Keys.Where(key => key.StartsWith(LayoutSettingsPrefix))
                let location = key.TrimStart(LayoutSettingsPrefix.Length)
                let viewNames = Host.Settings[key]
                select Tuple.Create(location, viewNames);

            // restore persistent panel layout
            //  reorganize panel layout according to persistent settings
            //  set the layout panel size
            //  set the panel visibility
            //
            // if PersistPanelLayout is false, ignore persistent settings

            if(PersistPanelLayout && !ignorePersistentState)
            {
                // create the layout panels using a saved visible panel list
                layout.ForEach((location, viewNames) =>
                {
                    var layoutPanel = GetLayoutPanel(location);
                    layoutPanel.RemoveAll();
                    foreach(var arg in
                        from viewName in viewNames.Split(';')
                        let contentPanel = contentPanels.GetValueOrDefault(viewName)
                        where contentPanel != null && contentPanel.IsInitiallyVisible != false
                        select Tuple.Create(viewName, contentPanel))
                    {
                        var viewName = arg.Item1;
                        var contentPanel = arg.Item2;

                        // add to the panel (hidden) so that the panel 'knows' its parent
                        layoutPanel.Add(contentPanel);

                        // handle visibility toggle per panel based on persistent state of the panel
                        bool panelVisibility = Host.Settings[VisibilitySettingsPrefix + viewName].ParseAsBoolean()
                                               ?? contentPanel.IsInitiallyVisible ?? false;
                        if(panelVisibility)
                            visiblePanels.Add(contentPanel);
                        else
                            contentPanel.Visibility = Visibility.Hidden;
                    }
                });

                // restore size of the panel groups
                Host.Settings
                    .Keys.Where(key => key.StartsWith(LayoutSizeSettingsPrefix))
                    // key = 'Panels.LayoutSize:<Location>'
                    //  where <Location> = 'Panels.BottomPanels' and etc.
                    .Select(key =>
                    {
                        var location = key.TrimStart(LayoutSizeSettingsPrefix.Length);
                        var sizeValue = Host.Settings[key].ParseAsInt32();
                        return Tuple.Create(location, sizeValue);
                    })
                    .ForEach((location, size) => {
                        // create the panel group placeholder even if the specific panels are invisible
                        var panel = GetLayoutPanel(location);
                        if(panel.HasVisibleItems)
                            panel.FixedSize = size ?? Double.NaN;
                    });
            }
            else
            {
                // ignoring the saved layout, order the panels using the in-code default values
                foreach(var panels in
                    from contentPanel in contentPanels.Values
                    where contentPanel.IsInitiallyVisible != false
                    group contentPanel by contentPanel.Location)
                {
                    var layoutPanel = GetLayoutPanel(panels.Key);
                    layoutPanel.RemoveAll();
                    var visiblePanel = panels.OrderBy(contentPanel => contentPanel.Group).ThenBy(contentPanel => contentPanel.Order).First();
                    if(visiblePanels.Add(visiblePanel))
                        layoutPanel.Add(visiblePanel);
                }
            }

            // set the additional visibility of the panels from the persistent storage
            contentPanels.ForEach((name, contentPanel) => {
                bool? visibility =  Host.Settings[VisibilitySettingsPrefix + name].ParseAsBoolean() ?? contentPanel.IsInitiallyVisible;
                if(FloatPanelsOnStartUp)
                {
                    // handle visible window panels
                    contentPanel.IsFloating = !IsViewDocked(layout, name) && (Host.Settings["Panels.Window:" + name] != null);
                }

                // these panels are the ones that were not created from the layout (not a part of the persisted configuration) so
                // show them here
                if(visibility == true && visiblePanels.Add(contentPanel))
                    contentPanel.Show(GetLayoutPanel(contentPanel.Location), true);

                // set the tab visibility after checking the layout config
                if(contentPanel.IsTabInitiallyVisible == true)
                    contentPanel.IsTabVisible = true;
                else if(contentPanel.IsTabInitiallyVisible == false)
                    contentPanel.IsTabVisible = false;
            });
        }

        private bool IsViewDocked(IEnumerable<Tuple<string,string>> layout, string name)
        {
            return layout.Any(tuple => tuple.Item2.Split(';').Contains(name));
        }

        private void SavePanelLayout()
        {
            if(initialized && PersistPanelLayout)
            {
                // clear previous layout
                var currentValues =  Host.Settings.Keys.Where(i => i.StartsWith(LayoutSettingsPrefix) || i.StartsWith(VisibilitySettingsPrefix)).ToArray();
                foreach(var key in currentValues)
                    ((IKeyValueStore)Host.Settings)[key] = null;

                // save layout and layout panels
                layoutPanels.ForEach((location, layoutPanel) =>
                {
                    // save all the contained panels
                    var contained = from contentPanel in layoutPanel.ContentPanels select contentPanel.ViewName;
                    ((IKeyValueStore)Host.Settings)[LayoutSettingsPrefix + location] = String.Join(";", contained.Distinct());

                    // user can resize the layout panel to set the fixed size that needs to be persisted
                    if(Double.IsNaN(layoutPanel.FixedSize))
                    {
                        ((IKeyValueStore)Host.Settings)[LayoutSizeSettingsPrefix + location] = null;
                    }
                    else
                    {
                        ((IKeyValueStore)Host.Settings)[LayoutSizeSettingsPrefix + location] = ((int) layoutPanel.FixedSize).ToString();
                    }
                });

                // save visible panels where 'visible panel' is a panel which is considered
                // visible regardless of the layout position
                // where
                // 'docked panel' is 'LayoutPanel != null && PanelState.Visibility != Visibility.Hidden'
                // ('LayoutAnchorable.Visibility' is always Visible)
                // and particular panel can be docked and hidden, 'visible panel' = 'docked panel' || 'floating panel'
                contentPanels.ForEach((name, contentPanel) =>
                {
                    bool visibility = ContentPanel.GetLayoutPanel(contentPanel) != null && contentPanel.Visibility == Visibility.Visible ||
                        // additional match for the detached floating windows
                        contentPanel.IsFloating && contentPanel.IsVisible;
                    ((IKeyValueStore)Host.Settings)[VisibilitySettingsPrefix + name] = visibility.ToString();
                });
            }
        }

        private readonly Dictionary<string, ContentPanel> contentPanels = new Dictionary<string, ContentPanel>();
        private readonly Dictionary<string, LayoutPanelViewModel> layoutPanels = new Dictionary<string, LayoutPanelViewModel>();
        private bool initialized;

        private const string LayoutSettingsPrefix = "Panels.Layout:";
        private const string VisibilitySettingsPrefix = "Panels.Visibility:";
        private const string LayoutSizeSettingsPrefix = "Panels.LayoutSize:";

        private delegate void Panels_Loaded(IEnumerable<IContentPanel> panels);
    }
}

/*
 * A published view: its name, view type and metadata taken from the attributes of the publishing
 * method, and that method as the factory of its view model. CreateView calls the factory, creates
 * an element of the view type and hands both to OnCreated; CreateViewInPopup and CreateViewInWindow
 * wrap the element first, so OnCreated receives the popup or window. A missing or wrong view type
 * and a failing factory are reported through the virtual hooks and give null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Fusion {
public abstract class PublishedViewInfo {

    private readonly Func<object, ViewModel> factoryMethod;
    private readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

    protected PublishedViewInfo(Func<object, ViewModel> factoryMethod, PublishedViewAttribute attribute, PublishedViewMetadataAttribute[] metadataAttributes) {
        if (factoryMethod == null) {
            throw new ArgumentNullException("factoryMethod");
        }
        if (attribute == null) {
            throw new ArgumentNullException("attribute");
        }
        this.factoryMethod = factoryMethod;
        ViewName      = attribute.ViewName;
        ViewType      = attribute.ViewType;
        if (metadataAttributes != null) {
            // A key given twice keeps its last value.
            foreach (var metadataAttribute in metadataAttributes) {
                if (metadataAttribute.Key != null) {
                    metadata[metadataAttribute.Key] = metadataAttribute.Value;
                }
            }
        }
    }

    public string ViewName { get; private set; }

    public Type ViewType { get; private set; }

    public bool HasMetadata(string key) {
        return key != null && metadata.ContainsKey(key);
    }

    /// <summary>
    /// A missing key, or a value that is not a T, gives defaultValue.
    /// </summary>
    public T GetMetadata<T>(string key, T defaultValue) {
        object value;
        if (key != null && metadata.TryGetValue(key, out value) && value is T) {
            return (T)value;
        }
        return defaultValue;
    }

    public FrameworkElement CreateView(object parameter) {
        return Create(parameter, (view, viewModel) => view);
    }

    public Popup CreateViewInPopup(object parameter) {
        return Create(parameter, CreatePopup);
    }

    public Window CreateViewInWindow(object parameter) {
        return Create(parameter, CreateWindow);
    }

    protected virtual Popup CreatePopup(FrameworkElement view, ViewModel viewModel) {
        return new Popup { Child = view };
    }

    protected virtual Window CreateWindow(FrameworkElement view, ViewModel viewModel) {
        return new Window { Content = view };
    }

    protected virtual void OnCreated(FrameworkElement view, ViewModel viewModel) {
    }

    protected virtual void OnViewTypeMissing(object parameter) {
    }

    protected virtual void OnInvalidViewType(object parameter, Type viewType) {
    }

    /// <summary>
    /// Returns true to swallow the exception, so the creation gives null; false rethrows it.
    /// </summary>
    protected virtual bool OnException(object parameter, Exception exception) {
        return false;
    }

    private TRoot Create<TRoot>(object parameter, Func<FrameworkElement, ViewModel, TRoot> wrap) where TRoot : FrameworkElement {
        if (ViewType == null) {
            OnViewTypeMissing(parameter);
            return null;
        }
        if (!typeof(FrameworkElement).IsAssignableFrom(ViewType) || ViewType.IsAbstract) {
            OnInvalidViewType(parameter, ViewType);
            return null;
        }
        try {
            var viewModel = factoryMethod(parameter);
            var root = wrap((FrameworkElement)Activator.CreateInstance(ViewType), viewModel);
            OnCreated(root, viewModel);
            return root;
        } catch (Exception exception) {
            if (!OnException(parameter, exception)) {
                throw;
            }
            return null;
        }
    }
}

}

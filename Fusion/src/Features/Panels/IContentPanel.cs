using System;

namespace Fusion.Features.Panels {
    public interface IContentPanel {
        /// <summary>The unique view name. Same as returned by <see cref="Panel.Name" />.</summary>
        String ViewName { get; }

        /// <summary>The resource key identifying the localized string used by the panel header.</summary>
        String HeaderTextKey { get; }

        /// <summary>The resource key identifying the icon used by the panel header.</summary>
        String HeaderGeometryKey { get; }

        /// <summary>Specifies the panel availability.</summary>
        String Availability { get; }
    }
}

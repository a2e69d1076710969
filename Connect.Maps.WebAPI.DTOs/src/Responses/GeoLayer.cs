/*
 * Layer resource together with the shapes it embeds: the referenced template, template
 * publications and workspace summaries. Templates and publications identify a template by series
 * id plus an integer version, so one series can appear at several versions. Geometry type and
 * association rule are nullable enums and stay null when absent. The CRS is plain text here, while
 * GeoForm uses an ICRSObject.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.Template;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    /// <summary>
    /// Workspace summary embedded in a layer, including a deletion flag and background map type.
    /// </summary>
    public class GeoLayerWorkspace
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ConnectFileId { get; set; }
        public Guid Uuid { get; set; }
        public bool HasThumbnail { get; set; }
        public string BackgroundMapType { get; set; }
        public bool IsDeleted { get; set; }
        public string Crs { get; set; }
    }

    /// <summary>
    /// Ties one workspace to a specific template series and version through a publication id, with
    /// a lock flag.
    /// </summary>
    public class GeoLayerTemplatePublication
    {
        public string Id { get; set; }
        public string WorkspaceId { get; set; }
        public Guid TemplateSeriesId { get; set; }
        public int TemplateVersion { get; set; }
        public Guid PublicationId { get; set; }
        public bool IsLocked { get; set; }
    }

    public class GeoLayerTemplate
    {
        public string Id { get; set; }
        public Guid SeriesId { get; set; }
        public int Version { get; set; }
        public string TemplateName { get; set; }
        public GeoGeometryType? GeometryType { get; set; }
        /// <summary>
        /// Colour is kept as a hex RGB string; nothing here checks its format.
        /// </summary>
        public string GeometryColorHexRGB { get; set; }
    }

    public class GeoLayer : GeoResource
    {
        public string LayerName { get; set; }
        public GeoLayerTemplate Template { get; set; }
        public string StyleId { get; set; }
        public string LayerType { get; set; }
        public string FileId { get; set; }
        public string FileVersionId { get; set; }
        public string SourceLayerName { get; set; }
        public string LayerCreationStatus { get; set; }
        public GeoLayerTemplatePublication[] TemplatePublications { get; set; }
        public GeoLayerWorkspace[] Workspaces { get; set; }
        public string Crs { get; set; }
        public GeoLayerAssociationRule? AssociationRule { get; set; }
        /// <summary>
        /// Untyped, so no particular shape is imposed on the rule symbols.
        /// </summary>
        public object RuleSymbols { get; set; }
    }
}

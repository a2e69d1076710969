/*
 * Represents a collected feature: attributes in Properties, a metadata dictionary, tags, a
 * geometry and constructions, with typed accessors over the metadata. Every typed property reads
 * through GetMetdata and writes through SetMetadata against one of the key constants, so Metadata
 * is the single store and the [JsonIgnore] accessors add nothing to the JSON. Id properties return
 * composite ids built from the location and project id found in metadata, and the LayerId setter
 * splits a composite id back into those keys. The tag helpers keep the Tags list free of
 * duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Brimeto.TFGateway.API
{
    /// <summary>
    /// The key constants are static readonly fields, so they are never serialized. Their mixed-case
    /// spelling matters: a Metadata dictionary created by SetMetadata uses the default,
    /// case-sensitive comparer, and LowercaseContractResolver leaves dictionary keys unchanged.
    /// </summary>
    public class Form
    {
        // metadata
        public static readonly string Common_Location = "common_location";
        /// <summary>
        /// GetMetadataConnectProjectId also looks this key up in its all-lowercase form,
        /// "common_projectid", as a last fallback.
        /// </summary>
        public static readonly string Common_ProjectId = "common_projectId";
        public static readonly string Common_LayerId = "common_layerId";

        // metadata
        public static readonly string Collection_UserInfo = "collection_userinfo";
        public static readonly string Collection_Timestamp = "collection_timestamp";
        /// <summary>
        /// Fallback for the location when Common_Location is null or empty.
        /// </summary>
        public static readonly string Collection_Location = "collection_location";
        /// <summary>
        /// Second choice for the project id, after Common_ProjectId.
        /// </summary>
        public static readonly string Collection_ProjectId = "collection_projectid";
        public static readonly string Collection_TodoId = "collection_todoid";
        public static readonly string Collection_TemplateId = "collection_templateid";
        /// <summary>
        /// The ProjectId property is built from this workspace key, not from the project id keys.
        /// </summary>
        public static readonly string Collection_WorkspaceId = "collection_workspaceid";
        public static readonly string Collection_TemplateSeriesId = "collection_templateSeriesId";
        public static readonly string Collection_DeviceInfo = "collection_deviceInfo";
        public static readonly string Collection_Utc = "collection_utc";
        public static readonly string Collection_Attributes_Utc = "collection_attributes_utc";
        public static readonly string Collection_Geometry_Utc = "collection_geometry_utc";
        public static readonly string Collection_CollectedBy = "collection_collectedBy";
        public static readonly string Collection_UpdatedBy = "collection_updatedBy";
        public static readonly string Collection_IsNew = "collection_isNew";
        public static readonly string Collection_IsDeleted = "collection_isDeleted";
        public static readonly string Collection_SessionId = "collection_sessionId";

        // metadata
        public static readonly string Common_AverageHorizontal = "common_averageHorizontal";
        public static readonly string Common_AverageVertical = "common_averageVertical";
        public static readonly string Common_WorstHorizontal = "common_worstHorizontal";
        public static readonly string Common_WorstVertical = "common_worstVertical";

        // metadata
        public static readonly string Processing_PostprocessedStatus = "processing_postprocessedStatus";
        public static readonly string Processing_CompletionTimestamp = "processing_completionTimestamp";
        public static readonly string Processing_Length = "processing_length";
        public static readonly string Processing_Area = "processing_area";
        public static readonly string Processing_WorstPDOP = "processing_worstPDOP";
        public static readonly string Processing_WorstHDOP = "processing_worstHDOP";
        public static readonly string Processing_DigitizedCount = "processing_digitizedCount";
        public static readonly string Processing_AutonomousCount = "processing_autonomousCount";
        public static readonly string Processing_CodeCorrectedCount = "processing_codeCorrectedCount";
        public static readonly string Processing_RtxCodeCorrectedCount = "processing_rtxCodeCorrectedCount";
        public static readonly string Processing_CarrierCorrectedCount = "processing_carrierCorrectedCount";
        public static readonly string Processing_RtxCarrierCorrectedCount = "processing_rtxCarrierCorrectedCount";
        public static readonly string Processing_NoSourceCount = "processing_noSourceCount";
        public static readonly string Processing_SBASSourceCount = "processing_sbasSourceCount";
        public static readonly string Processing_InternetSourceCount = "processing_internetSourceCount";
        public static readonly string Processing_SerialSourceCount = "processing_serialSourceCount";
        public static readonly string Processing_RtxSourceCount = "processing_rtxSourceCount";
        public static readonly string Processing_PostProcessedCount = "processing_postProcessedCount";

        // metadata
        public static readonly string Integration_ArcGisObjectId = "integration_arcGisObjectId";

        // tags
        public static readonly string Tag_IsDownloaded = "exportedArcGis";

        public string Id
        {
            get; set;
        }

        public IDictionary<string, object> Properties
        {
            get; set;
        }

        /// <summary>
        /// The shared store behind every typed accessor; it may be null until SetMetadata creates
        /// it. Values read from JSON arrive as Json.NET's own types, for example whole numbers as
        /// boxed long and dates as DateTime, and GetMetdata converts them to the type asked for.
        /// </summary>
        public IDictionary<string, object> Metadata
        {
            get; set;
        }

        public IList<string> Tags
        {
            set; get;
        }

        /// <summary>
        /// Abstract, so Json.NET cannot create it on its own; Geometry.Create picks the concrete
        /// class from a GeometryType.
        /// </summary>
        public Geometry Geometry
        {
            set; get;
        }

        /// <summary>
        /// Construction is abstract too; Construction.Create builds the concrete subclass from a
        /// type or its name.
        /// </summary>
        public IList<Construction> Constructions
        {
            set; get;
        }

        /// <summary>
        /// Two-part composite "location|projectId", for example "eu|p1"; null when either part is
        /// still missing after the fallbacks in GetMetadataLocation and
        /// GetMetadataConnectProjectId.
        /// </summary>
        [JsonIgnore]
        public string RootPathId
        {
            get
            {
                var location = GetMetadataLocation();
                var projectId = GetMetadataConnectProjectId();
                if (location == null || projectId == null) return null;
                return ConnectCompositeId.ConnectCompositeIdFromProjectId(location, projectId);
            }
        }

        /// <summary>
        /// Three-part composite of location, project id and the workspace id key, for example
        /// "eu|p1|w9"; null if any of the three is missing.
        /// </summary>
        [JsonIgnore]
        public string ProjectId
        {
            get
            {
                return GetCompositeId(GetMetdata<string>(Collection_WorkspaceId));
            }
        }

        [JsonIgnore]
        public string TaskId
        {
            get
            {
                return GetCompositeId(GetMetdata<string>(Collection_TodoId));
            }
        }

        /// <summary>
        /// The only writable id property. The setter stores just the bare id under Common_LayerId
        /// and moves location and project into their own keys, and the getter rebuilds the
        /// composite. Setting "eu|p1|L7" stores "L7" and reads back "eu|p1|L7"; setting a bare "L7"
        /// stores null, because it has fewer than three parts.
        /// </summary>
        [JsonIgnore]
        public string LayerId
        {
            get
            {
                return GetCompositeId(GetMetdata<string>(Common_LayerId));
            }
            // SetCompositeId runs first as the argument, so the location and project keys are
            // written before the layer key.
            set { SetMetadata(Common_LayerId, SetCompositeId(value)); }
        }

        [JsonIgnore]
        public string TemplateId
        {
            get
            {
                return GetCompositeId(GetMetdata<string>(Collection_TemplateId));
            }
        }

        [JsonIgnore]
        public string TemplateSeriesId
        {
            get
            {
                return GetCompositeId(GetMetdata<string>(Collection_TemplateSeriesId));
            }
        }

        [JsonIgnore]
        public string SessionId
        {
            get
            {
                return GetCompositeId(GetMetdata<string>(Collection_SessionId));
            }
        }

        /// <summary>
        /// Returns null when the id, location or project id is null; an empty string passes
        /// through, so an empty id gives "eu|p1|".
        /// </summary>
        private string GetCompositeId(string id)
        {
            var location = GetMetadataLocation();
            var projectId = GetMetadataConnectProjectId();
            if (location == null || projectId == null || id == null) return null;
            return ConnectCompositeId.ConnectCompositeIdFromConnectId(location, projectId, id);
        }

        /// <summary>
        /// Writes location and project only when both are non-empty, so a partial composite leaves
        /// the existing keys untouched. Returns the first id after the project and drops any
        /// further ones: "eu|p1|a|b" yields "a".
        /// </summary>
        private string SetCompositeId(string compositeId)
        {
            var split = ConnectCompositeId.ConnectIdsFromConnectCompositeId(compositeId, out string cLocation, out string cProjectId);
            if (!string.IsNullOrEmpty(cLocation) && !string.IsNullOrEmpty(cProjectId))
            {
                SetMetadata(Common_Location, cLocation);
                SetMetadata(Common_ProjectId, cProjectId);
            }

            return split != null && split.Any() ? split[0] : null;
        }

        /// <summary>
        /// This and the other string accessors pass optional as false, so setting null stores a
        /// null entry under the key instead of removing it.
        /// </summary>
        [JsonIgnore]
        public string UserInfo
        {
            get
            {
                return GetMetdata<string>(Collection_UserInfo);
            }
            set { SetMetadata(Collection_UserInfo, value); }
        }

        [JsonIgnore]
        public string DeviceInfo
        {
            get
            {
                return GetMetdata<string>(Collection_DeviceInfo);
            }
            set { SetMetadata(Collection_DeviceInfo, value); }
        }

        [JsonIgnore]
        public string CollectedBy
        {
            get
            {
                return GetMetdata<string>(Collection_CollectedBy);
            }
            set { SetMetadata(Collection_CollectedBy , value); }
        }

        [JsonIgnore]
        public string UpdatedBy
        {
            get
            {
                return GetMetdata<string>(Collection_UpdatedBy);
            }
            set { SetMetadata(Collection_UpdatedBy, value); }
        }

        /// <summary>
        /// Reading needs a DateTime under the key, or a string that converts to one.
        /// </summary>
        [JsonIgnore]
        public DateTime? LastChangeUtc
        {
            get
            {
                return GetMetdata<DateTime?>(Collection_Utc);
            }
            set { SetMetadata(Collection_Utc, value); }
        }

        [JsonIgnore]
        public DateTime? LastAttributeChangeUtc
        {
            get
            {
                return GetMetdata<DateTime?>(Collection_Attributes_Utc);
            }
            set { SetMetadata(Collection_Attributes_Utc, value); }
        }

        [JsonIgnore]
        public DateTime? LastGeometryChangeUtc
        {
            get
            {
                return GetMetdata<DateTime?>(Collection_Geometry_Utc);
            }
            set { SetMetadata(Collection_Geometry_Utc, value); }
        }

        [JsonIgnore]
        public double? AverageHorizontal
        {
            get
            {
                return GetMetdata<double?>(Common_AverageHorizontal);
            }
            set { SetMetadata(Common_AverageHorizontal, value); }
        }

        [JsonIgnore]
        public double? AverageVertical
        {
            get
            {
                return GetMetdata<double?>(Common_AverageVertical);
            }
            set { SetMetadata(Common_AverageVertical, value); }
        }

        [JsonIgnore]
        public double? WorstHorizontal
        {
            get
            {
                return GetMetdata<double?>(Common_WorstHorizontal);
            }
            set { SetMetadata(Common_WorstHorizontal, value); }
        }

        [JsonIgnore]
        public double? WorstVertical
        {
            get
            {
                return GetMetdata<double?>(Common_WorstVertical);
            }
            set { SetMetadata(Common_WorstVertical, value); }
        }

        [JsonIgnore]
        public string PostprocessedStatus
        {
            get
            {
                return GetMetdata<string>(Processing_PostprocessedStatus);
            }
            set { SetMetadata(Processing_PostprocessedStatus, value); }
        }

        [JsonIgnore]
        public DateTime? PostprocessedCompletionTimestamp
        {
            get
            {
                return GetMetdata<DateTime?>(Processing_CompletionTimestamp);
            }
            set { SetMetadata(Processing_CompletionTimestamp, value); }
        }

        /// <summary>
        /// The processing accessors pass optional as true, so setting null removes the key; for the
        /// int counts below, setting 0 also removes it.
        /// </summary>
        [JsonIgnore]
        public double? Length
        {
            get
            {
                return GetMetdata<double?>(Processing_Length);
            }
            set { SetMetadata(Processing_Length, value, true); }
        }

        [JsonIgnore]
        public double? Area
        {
            get
            {
                return GetMetdata<double?>(Processing_Area);
            }
            set { SetMetadata(Processing_Area, value, true); }
        }

        [JsonIgnore]
        public double? WorstPDOP
        {
            get
            {
                return GetMetdata<double?>(Processing_WorstPDOP);
            }
            set { SetMetadata(Processing_WorstPDOP, value, true); }
        }

        [JsonIgnore]
        public double? WorstHDOP
        {
            get
            {
                return GetMetdata<double?>(Processing_WorstHDOP);
            }
            set { SetMetadata(Processing_WorstHDOP, value, true); }
        }

        /// <summary>
        /// A non-nullable int, so a missing key reads as 0: after DigitizedCount = 0 the key is
        /// gone and the getter still returns 0.
        /// </summary>
        [JsonIgnore]
        public int DigitizedCount
        {
            get
            {
                return GetMetdata<int>(Processing_DigitizedCount);
            }
            set { SetMetadata(Processing_DigitizedCount, value, true); }
        }

        [JsonIgnore]
        public int AutonomousCount
        {
            get
            {
                return GetMetdata<int>(Processing_AutonomousCount);
            }
            set { SetMetadata(Processing_AutonomousCount, value, true); }
        }

        [JsonIgnore]
        public int CodeCorrectedCount
        {
            get
            {
                return GetMetdata<int>(Processing_CodeCorrectedCount);
            }
            set { SetMetadata(Processing_CodeCorrectedCount, value, true); }
        }

        [JsonIgnore]
        public int RtxCodeCorrectedCount
        {
            get
            {
                return GetMetdata<int>(Processing_RtxCodeCorrectedCount);
            }
            set { SetMetadata(Processing_RtxCodeCorrectedCount, value, true); }
        }

        [JsonIgnore]
        public int CarrierCorrectedCount
        {
            get
            {
                return GetMetdata<int>(Processing_CarrierCorrectedCount);
            }
            set { SetMetadata(Processing_CarrierCorrectedCount, value, true); }
        }

        [JsonIgnore]
        public int RtxCarrierCorrectedCount
        {
            get
            {
                return GetMetdata<int>(Processing_RtxCarrierCorrectedCount);
            }
            set { SetMetadata(Processing_RtxCarrierCorrectedCount, value, true); }
        }

        [JsonIgnore]
        public int NoSourceCount
        {
            get
            {
                return GetMetdata<int>(Processing_NoSourceCount);
            }
            set { SetMetadata(Processing_NoSourceCount, value, true); }
        }

        [JsonIgnore]
        public int SBASSourceCount
        {
            get
            {
                return GetMetdata<int>(Processing_SBASSourceCount);
            }
            set { SetMetadata(Processing_SBASSourceCount, value, true); }
        }

        [JsonIgnore]
        public int InternetSourceCount
        {
            get
            {
                return GetMetdata<int>(Processing_InternetSourceCount);
            }
            set { SetMetadata(Processing_InternetSourceCount, value, true); }
        }

        [JsonIgnore]
        public int SerialSourceCount
        {
            get
            {
                return GetMetdata<int>(Processing_SerialSourceCount);
            }
            set { SetMetadata(Processing_SerialSourceCount, value, true); }
        }

        [JsonIgnore]
        public int RtxSourceCount
        {
            get
            {
                return GetMetdata<int>(Processing_RtxSourceCount);
            }
            set { SetMetadata(Processing_RtxSourceCount, value, true); }
        }

        [JsonIgnore]
        public int PostProcessedCount
        {
            get
            {
                return GetMetdata<int>(Processing_PostProcessedCount);
            }
            set { SetMetadata(Processing_PostProcessedCount, value, true); }
        }

        /// <summary>
        /// Nullable long with optional true: setting null removes the key, and a stored number of
        /// another type is converted to long on reading.
        /// </summary>
        [JsonIgnore]
        public long? IntegrationArcGisObjectId
        {
            get
            {
                return GetMetdata<long?>(Integration_ArcGisObjectId);
            }
            set { SetMetadata(Integration_ArcGisObjectId, value, true); }
        }

        /// <summary>
        /// Prefers Common_Location and falls back to Collection_Location when the first is null or
        /// empty; the result is null or "" only if both lookups fail.
        /// </summary>
        private string GetMetadataLocation()
        {
            var val = GetMetdata<string>(Common_Location);
            if (string.IsNullOrEmpty(val)) val = GetMetdata<string>(Collection_Location);
            return val;
        }

        /// <summary>
        /// Tries three lookups in order: common_projectId, then collection_projectid, then
        /// common_projectid. The last spelling is needed because a case-sensitive dictionary treats
        /// it as a different key from the first.
        /// </summary>
        private string GetMetadataConnectProjectId()
        {
            var val = GetMetdata<string>(Common_ProjectId);
            if (string.IsNullOrEmpty(val)) val = GetMetdata<string>(Collection_ProjectId);
            if (string.IsNullOrEmpty(val)) val = GetMetdata<string>(Common_ProjectId.ToLowerInvariant());
            return val;
        }

        /// <summary>
        /// Get a metadata property. No restrictions and no default values for any property. If metadata does not exist returns default(T).
        /// </summary>
        public T GetMetdata<T>(string key)
        {
            if (Metadata == null || !Metadata.ContainsKey(key)) return default;
            // A value of another type is converted to T (or to the type under a Nullable T), since
            // Json.NET reads whole numbers as boxed long. A stored null read as a non-nullable T
            // throws NullReferenceException.
            var value = Metadata[key];
            if (value != null && !(value is T)) value = Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            return (T)value;
        }

        /// <summary>
        /// Set a metadata property. No restrictions and no default values for any property.
        /// Setting optional to true does not add metadata for struct values that are set to their default(T) value.
        /// </summary>
        public void SetMetadata<T>(string key, T value, bool optional = false)
        {
            // Created on demand, so the first write on a fresh Form allocates the dictionary.
            if (Metadata == null)
            {
                Metadata = new Dictionary<string, object>();
            }

            // Removing the key first keeps Add from throwing on a duplicate, and it lets an
            // optional default value clear a stale entry.
            if (Metadata.ContainsKey(key))
            {
                Metadata.Remove(key);
            }

            // The check short-circuits: with optional false, value.Equals is never called, so null
            // strings are stored. With optional true, a null Nullable compares equal to default
            // and is dropped; a null reference-type value would throw here, and the optional
            // callers in this class pass only value types.
            if (!optional || !value.Equals(default(T)))
            {
                Metadata.Add(key, value);
            }
        }

        /// <summary>
        /// True when Tags contains the Tag_IsDownloaded value, which is a tag rather than a
        /// metadata key; a null Tags list reads as false.
        /// </summary>
        [JsonIgnore]
        public bool IsDownloaded
        {
            get
            {
                return HasTag(Tag_IsDownloaded);
            }
        }

        public bool HasTag(string tag)
        {
            return Tags?.Contains(tag) ?? false;
        }

        /// <summary>
        /// Creates the list on first use and skips a tag already present, so this method never adds
        /// a duplicate.
        /// </summary>
        public void AddTag(string tag)
        {
            if (Tags == null) Tags = new List<string>();
            if (!Tags.Contains(tag)) Tags.Add(tag);
        }

        /// <summary>
        /// Does nothing when Tags is null or lacks the tag; List.Remove drops only the first match.
        /// </summary>
        public void RemoveTag(string tag)
        {
            if (Tags != null && Tags.Contains(tag)) Tags.Remove(tag);
        }
    }
}

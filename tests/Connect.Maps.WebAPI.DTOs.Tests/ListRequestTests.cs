/*
 * Checks the exclude, sort and filter helpers of the Maps list requests. Excludes and sort fields
 * are checked against fixed name lists, and on failure the error ends with the supported names;
 * the filterable fields come from those marked as filters on each filter type.
 */
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.Excludes;
using Connect.Maps.WebAPI.DTOs.Filters;
using Connect.Maps.WebAPI.DTOs.SortBys;
using Xunit;

namespace Connect.Maps.WebAPI.DTOs.Tests
{
    public class ListRequestTests
    {
        [Fact]
        public void ExcludesAcceptOnlyExactEnumNames()
        {
            var excludes = new GeoTemplateExcludes();
            Assert.Empty(excludes.Excludes);

            // Success leaves the error as an empty string and replaces Excludes with the parsed
            // values.
            Assert.True(excludes.TryAssign(new[] { "OlderVersions" }, out var error));
            Assert.Equal("", error);
            Assert.Equal(new[] { GeoTemplateExcludeType.OlderVersions }, excludes.Excludes);

            // Names must match case exactly, and one bad name rejects the whole call, so Excludes
            // keeps its earlier value even though "NonDeletedTemplates" alone was valid.
            Assert.False(excludes.TryAssign(new[] { "NonDeletedTemplates", "olderversions" }, out error));
            Assert.EndsWith("Supported Excludes : NonDeletedTemplates,OlderVersions", error);
            Assert.Equal(new[] { GeoTemplateExcludeType.OlderVersions }, excludes.Excludes);
        }

        [Theory]
        [InlineData(true, "IsDeleted", "Name")]
        [InlineData(false, "Name", "IsPublished")]
        public void SortFieldsMustCarrySortBy(bool valid, params string[] fields)
        {
            // "IsPublished" can be filtered on but not sorted by, so the second case fails with
            // the supported sort fields.
            var sortBy = new GeoTemplateSortBy { Fields = fields };
            Assert.Equal(valid, sortBy.Validate(out var error));
            Assert.Equal(valid, error == "");
            if (!valid)
                Assert.EndsWith("Supported Fields : Id,CreatedUtc,UpdatedUtc,IsDeleted,SeriesId,Version,Name,GeometryType,LockedSchema", error);
        }

        [Fact]
        public void ApplicationSortFieldsComeFromItsFilter()
        {
            // Category and Subcategory are accepted, while "Fields" is not a sort field.
            Assert.True(new GeoApplicationSortBy { Fields = new[] { "Category", "Subcategory" } }.Validate(out _));
            Assert.False(new GeoApplicationSortBy { Fields = new[] { "Fields" } }.Validate(out _));
        }

        [Fact]
        public void FilterableFieldsAreThoseMarkedFilter()
        {
            // Supported fields come back in declaration order, as the exact sequence compare
            // requires.
            Assert.Equal(new[] { "Id", "Name", "Type" }, new GeoSymbolFilter().SupportedFields);
            Assert.Equal(new[] { "Id", "CreatedUtc", "UpdatedUtc", "SeriesId", "Version", "Name", "GeometryType", "LockedSchema", "WorkspaceId", "IsPublished" },
                new GeoTemplateFilter().SupportedFields);
        }
    }
}

/*
 * Checks the attribute-based FluentValidation rules of FeatureCollectionRequest and the link
 * handling of FeatureCollectionResponse. Validation runs each feature's tags and metadata and
 * reports one error per bad feature; links are kept per key, and transaction ids are taken from
 * status links only.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Features.API;
using FluentValidation.Attributes;
using Xunit;

namespace Connect.Features.API.Tests
{
    public class FeatureCollectionRequestTests
    {
        static FluentValidation.Results.ValidationResult Validate(params Feature[] features)
        {
            // AttributedValidatorFactory finds the validator through the attribute on
            // FeatureCollectionRequest.
            var validator = new AttributedValidatorFactory().GetValidator<FeatureCollectionRequest>();
            return validator.Validate(new FeatureCollectionRequest { Features = features });
        }

        [Fact]
        public void PlainTagsAndMetadataPass()
        {
            // A 39-character tag passes while the 40-character one below fails; a feature with no
            // tags or metadata and a null feature array are both valid.
            var result = Validate(
                new Feature { Tags = new[] { "road", new string('a', 39) }, Metadata = new Dictionary<string, object> { { "extras", 1 } } },
                new Feature());
            Assert.True(result.IsValid);
            Assert.True(Validate(null).IsValid);
        }

        [Theory]
        [InlineData("a/b")]
        [InlineData("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa")]
        public void BadTagFails(string tag)
        {
            var result = Validate(new Feature { Tags = new[] { "ok" } }, new Feature { Tags = new[] { tag } });
            Assert.False(result.IsValid);
            // Single shows only the second feature's bad tag is reported; the first feature's "ok"
            // tag adds no error.
            Assert.Contains("Tags should not have special characters", result.Errors.Single().ErrorMessage);
        }

        [Fact]
        public void ReservedMetadataKeyFails()
        {
            var result = Validate(new Feature { Metadata = new Dictionary<string, object> { { "common_extras", "x" } } });
            // "common_extras" is refused as a reserved key, while "extras" passes in the first
            // test.
            Assert.Equal("common_extras is reserved field", result.Errors.Single().ErrorMessage);
        }
    }

    public class LinkTests
    {
        [Fact]
        public void TransactionIdsComeFromStatusLinks()
        {
            var response = new FeatureCollectionResponse();
            Assert.Empty(response.GetTransactionIds());

            response.AddLink("self", "https://host/features?page=2");
            // The id is the path segment after "transactions", here "tx-42" with the trailing
            // slash dropped; the self link adds nothing.
            response.AddLink("status", "https://host/transactions/tx-42/");
            Assert.Equal(new[] { "tx-42" }, response.GetTransactionIds());
        }

        [Fact]
        public void AddLinkReplacesTheValueOfAnExistingKey()
        {
            var response = new FeatureCollectionResponse();
            response.AddLink("next", "a");
            response.AddLink("next", "b");
            // Adding a key again replaces its value, leaving one entry.
            Assert.Equal("b", response.Links.Single().Value);
        }
    }
}

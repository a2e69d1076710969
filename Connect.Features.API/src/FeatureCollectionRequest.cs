/*
 * Incoming feature collection whose features FluentValidation checks through the validator
 * attached by the attribute.
 */
using Connect.Features.API;
using FluentValidation;
using FluentValidation.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace Connect.Features.API
{    
    [Validator(typeof(FeatureCollectionRequestValidator))]
    public class FeatureCollectionRequest : FeatureCollection
    {
        public IDictionary<string, object> Metadata { get; set; }
        public IDictionary<string, object> Schema { get; set; }
    }

    public class FeatureCollectionRequestValidator : AbstractValidator<FeatureCollectionRequest>
    {
        public FeatureCollectionRequestValidator()
        {
            // Passes when Features or a feature's Tags is null; otherwise each tag must avoid
            // every listed character and stay under 40 characters, so 39 passes and 40 fails.
            RuleFor(p => p.Features).Must(
                p => p == null || p.All(f => f.Tags == null || f.Tags.All(t => t.All(c => !";/?:@=&,{}|\\^~[]`".Contains(c.ToString())) && t.Length < 40)))
                .WithMessage("Tags should not have special characters and length should not exceeds 40");

            // Exact, case-sensitive key match; a feature whose Metadata is null passes.
            RuleFor(p => p.Features).Must(
                          p => p == null || p.All(f => f.Metadata == null || f.Metadata.Keys.All(c => c != "common_extras")))
                          .WithMessage("common_extras is reserved field");

        }
    }
}

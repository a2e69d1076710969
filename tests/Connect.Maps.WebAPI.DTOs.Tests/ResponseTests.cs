/*
 * Tests the response DTOs. Typed errors take their code and message from the failure type and
 * convert to a plain error whose failure is JSON. Links compare without regard to case and are
 * added to a form only once. Form metadata is overwritten by key, and the colour and image
 * validation attributes accept or reject values.
 */
using System.ComponentModel.DataAnnotations;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Responses;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Connect.Maps.WebAPI.DTOs.Tests
{
    public class ResponseTests
    {
        [Fact]
        public void ErrorTakesCodeAndMessageFromTheFailureAndConverts()
        {
            // Only Failure is set here, so Code and Message must come from the failure's type.
            // After the implicit conversion below, the failure is read as JSON with camel-cased
            // keys.
            var error = new GeoError<GeoBadRequestFailure>
            {
                Failure = new GeoBadRequestFailure { InvalidFields = new[] { new GeoInvalidField { Name = "Name", Message = "too long" } } }
            };
            Assert.Equal("VALIDATION_ERROR", error.Code);
            Assert.Equal("Validation Error", error.Message);

            GeoError plain = error;
            Assert.Equal("VALIDATION_ERROR", plain.Code);
            Assert.Equal("too long", (string)plain.Failure["invalidFields"][0]["message"]);

            // ToString gives JSON with camel-cased keys, so the keys looked up are 'message' and
            // 'failure', not the property names.
            var json = JObject.Parse(plain.ToString());
            Assert.Equal("Validation Error", (string)json["message"]);
            Assert.Equal("Name", (string)json["failure"]["invalidFields"][0]["name"]);
        }

        [Fact]
        public void ErrorCodeComesThroughArraysAndBaseClasses()
        {
            // An array of failures and a failure type whose code sits on a base class both still
            // yield a code. A plain string failure gives an empty message.
            Assert.Equal("VALIDATION_ERROR", new GeoError<GeoBulkBadRequestFailure[]>().Code);
            Assert.Equal("RESOURCE_NOT_FOUND_ERROR", new GeoError<GeoNotFoundFailure>().Code);
            Assert.Equal("", new GeoError<string>().Message);
        }

        [Fact]
        public void LinksCompareIgnoringCaseAndAreNotAddedTwice()
        {
            var self = new GeoLink { HRef = "/forms/1", Rel = "self", Action = "GET" };
            // Every part differs from self only in case, so the two links must be equal with equal
            // hash codes.
            var same = new GeoLink { HRef = "/FORMS/1", Rel = "Self", Action = "get" };
            Assert.Equal(self, same);
            Assert.Equal(self.GetHashCode(), same.GetHashCode());

            var form = new GeoForm();
            // The second link equals the first and is skipped. The third differs in Action and is
            // kept, giving 2.
            form.AddLink(self).AddLink(same).AddLink(new GeoLink { HRef = "/forms/1", Rel = "self", Action = "PUT" });
            Assert.Equal(2, System.Linq.Enumerable.Count(form.Links));
        }

        [Fact]
        public void FormMetadataIsReadAndReplaced()
        {
            var form = new GeoForm();
            Assert.Null(form.GetMetaData("status"));
            form.SetMetaData("status", "draft");
            // Setting an existing key replaces its value instead of adding a second entry.
            form.SetMetaData("status", "done");
            Assert.Equal("done", form.GetMetaData("status"));
            Assert.Single(form.Metadata);
        }

        /// <summary>
        /// 0xFFFFFF is the largest 24-bit value, and -1 and 0x1000000 lie just outside the range.
        /// </summary>
        [Theory]
        [InlineData(0xFFFFFF, true)]
        [InlineData(-1, false)]
        [InlineData(0x1000000, false)]
        public void ColorMustBeTwentyFourBitRgb(int value, bool valid)
        {
            Assert.Equal(valid, new ColorAttribute().IsValid(value));
        }

        [Theory]
        [InlineData("aGVsbG8=", true)]
        [InlineData("not base64!", false)]
        public void ImageMustBeBase64(string value, bool valid)
        {
            Assert.Equal(valid, new ImageAttribute().IsValid(value));
        }
    }
}

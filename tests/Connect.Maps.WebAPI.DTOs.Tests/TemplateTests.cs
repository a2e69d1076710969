/*
 * Tests that template JSON holding every field kind and rule-condition kind is read, through the
 * two custom converters, into the matching model classes. It also checks that the same JSON is
 * written back in a form that reads the same way. A missing discriminator key must throw a fixed
 * message. The comparison and uniqueness helpers must report added, removed, retyped and
 * schema-changed fields. The converters choose a class from 'type' and, for autofields, also from
 * 'modelType'.
 */
using System;
using System.Linq;
using Connect.Maps.WebAPI.DTOs.Template;
using Connect.Maps.WebAPI.DTOs.Template.JSONConverters;
using Connect.Maps.WebAPI.DTOs.Template.Rule;
using Newtonsoft.Json;
using Xunit;

namespace Connect.Maps.WebAPI.DTOs.Tests
{
    public class TemplateTests
    {
        /// <summary>
        /// Holds one field per field kind and one condition per condition kind, in the same order
        /// as FieldClasses and ConditionClasses, so AssertParsed can compare position by position.
        /// Only the first field has a uuid, and the rule's target points at it.
        /// </summary>
        const string Template = """
            {
              "name": "Survey", "geometryType": "Point",
              "fields": [
                { "uuid": "00000000-0000-0000-0000-000000000001", "name": "note", "type": "Text", "length": 50 },
                { "name": "height", "type": "Number", "numberType": "Length", "distanceUnit": "Feet" },
                { "name": "ok", "type": "YesNo", "defaultValue": true },
                { "name": "when", "type": "Date", "useCurrentDate": true },
                { "name": "kind", "type": "Choice", "values": [ { "text": "A", "default": true } ] },
                { "name": "photo", "type": "Image" },
                { "name": "sign", "type": "Signature" },
                { "name": "head", "type": "PageHeader" },
                { "name": "created", "type": "Autofield", "modelType": "CreationDateTime", "isUTC": true },
                { "name": "area", "type": "Autofield", "modelType": "GeometryArea", "unit": "SquareMeters" },
                { "name": "seq", "type": "Autofield", "modelType": "Increment", "startValue": "100" },
                { "name": "by", "type": "Autofield", "modelType": "CollectedBy" },
                { "name": "custom", "type": "CustomField", "customFieldType": "x", "customProperties": { "a": 1 } },
                { "name": "code", "type": "Barcode", "length": 20 }
              ],
              "rules": [ {
                "conditions": [
                  { "type": "Other", "operator": "IsAnswered" },
                  { "type": "Text", "operator": "IsEqualTo", "comparisonValues": [ "x" ] },
                  { "type": "Number", "subConditions": [ { "operator": "IsGreaterThan", "comparisonValue": 2.5 } ] },
                  { "type": "YesNo", "operator": "IsYes" },
                  { "type": "Date", "subConditions": [ { "operator": "IsEarlierThan", "daysAgoComparisonValue": 3 } ] },
                  { "type": "Choice", "operator": "IsHasAnyOf", "comparisonValues": [ "A" ] }
                ],
                "targets": [ { "type": "Field", "targetUuid": "00000000-0000-0000-0000-000000000001", "action": "EnableTarget" } ]
              } ]
            }
            """;

        /// <summary>
        /// The same pair is passed to every read and write, so Parse and the round trip go through
        /// identical converters.
        /// </summary>
        static readonly JsonConverter[] Converters = { new TemplateFieldModelConverter(), new RuleConditionConverter() };

        /// <summary>
        /// Gives the expected runtime class of each field in Template by index. An Autofield with
        /// modelType CollectedBy becomes the plain AutoFieldModel, while CreationDateTime,
        /// GeometryArea and Increment each get their own class.
        /// </summary>
        static readonly Type[] FieldClasses =
        {
            typeof(TextFieldModel), typeof(NumberFieldModel), typeof(YesNoFieldModel), typeof(DateFieldModel),
            typeof(ChoiceFieldModel), typeof(ImageFieldModel), typeof(SignatureFieldModel), typeof(PageHeaderModel),
            typeof(DateTimeAutoFieldModel), typeof(MeasureAutoFieldModel), typeof(IncrementAutoFieldModel), typeof(AutoFieldModel),
            typeof(CustomFieldModel), typeof(BarcodeFieldModel)
        };

        static readonly Type[] ConditionClasses =
        {
            typeof(OtherRuleCondition), typeof(TextRuleCondition), typeof(NumberRuleCondition),
            typeof(YesNoRuleCondition), typeof(DateRuleCondition), typeof(ChoiceRuleCondition)
        };

        static TemplateModel Parse(string json) => JsonConvert.DeserializeObject<TemplateModel>(json, Converters);

        /// <summary>
        /// Checks classes by position, then spot-checks values that only a subtype carries. Index 9
        /// is the GeometryArea autofield, index 10 the Increment one, and condition 2 the Number
        /// condition with its sub-condition.
        /// </summary>
        static void AssertParsed(TemplateModel template)
        {
            Assert.Equal(FieldClasses, template.Fields.Select(f => f.GetType()));
            Assert.Equal(ConditionClasses, template.Rules.Single().Conditions.Select(c => c.GetType()));
            Assert.Equal(DistanceUnit.SquareMeters, ((MeasureAutoFieldModel)template.Fields[9]).Unit);
            Assert.Equal("100", ((IncrementAutoFieldModel)template.Fields[10]).StartValue);
            Assert.Equal(2.5, ((NumberRuleCondition)template.Rules.Single().Conditions.ElementAt(2)).SubConditions.Single().ComparisonValue);
        }

        [Fact]
        public void ParsesEveryFieldAndConditionTypeAndWritesThemBack()
        {
            var template = Parse(Template);
            AssertParsed(template);

            // The written JSON must carry 'type' and 'modelType' again, since reading it back
            // depends on those keys to choose the classes.
            var written = JsonConvert.SerializeObject(template, Converters);
            Assert.Contains("\"type\": \"Autofield\"", written);
            Assert.Contains("\"modelType\": \"GeometryArea\"", written);
            AssertParsed(Parse(written));
        }

        /// <summary>
        /// Each case leaves out one discriminator: a field's type, an autofield's modelType, or a
        /// condition's type. The message names the key that is missing.
        /// </summary>
        [Theory]
        [InlineData("""{ "fields": [ { "name": "a" } ] }""", "type")]
        [InlineData("""{ "fields": [ { "name": "a", "type": "Autofield" } ] }""", "modelType")]
        [InlineData("""{ "rules": [ { "conditions": [ { "operator": "IsYes" } ] } ] }""", "type")]
        public void MissingRequiredKeyThrows(string json, string key)
        {
            // ThrowsAny accepts any exception class, so only the message is fixed by this test.
            var error = Assert.ThrowsAny<Exception>(() => Parse(json));
            Assert.Equal($"Required field '{key}' is missing or blank", error.Message);
        }

        /// <summary>
        /// The id fills the first four bytes of the Uuid and the rest is zero, so equal ids give
        /// equal Uuids across two templates. For example, id 2 gives
        /// 00000002-0000-0000-0000-000000000000.
        /// </summary>
        static FieldModelBase Field<T>(string name, int id) where T : FieldModelBase, new()
        {
            return new T { Name = name, Uuid = new Guid(id, 0, 0, new byte[8]) };
        }

        [Fact]
        public void GetDeltasFindsAddedRemovedAndSchemaModifiedFields()
        {
            // These two copies of 'height' share name and id and differ only in DistanceUnit,
            // which must count as a schema change.
            var height = (NumberFieldModel)Field<NumberFieldModel>("height", 2);
            height.DistanceUnit = DistanceUnit.Feet;
            var heightInMeters = (NumberFieldModel)Field<NumberFieldModel>("height", 2);
            heightInMeters.DistanceUnit = DistanceUnit.Meters;
            var mine = new TemplateModel { GeometryType = GeoGeometryType.Point };
            mine.Fields = new[] { Field<TextFieldModel>("note", 1), height, Field<TextFieldModel>("added", 3) };
            var other = new TemplateModel { GeometryType = GeoGeometryType.Line };
            // 'note' and 'NOTE' share id 1 and must appear in no list, so a change in name case
            // alone is not a delta. 'added' and 'removed' each exist on one side only.
            other.Fields = new[] { Field<TextFieldModel>("NOTE", 1), heightInMeters, Field<TextFieldModel>("removed", 4) };

            // The result is read from mine's side: additions are fields only mine has, and
            // removals are fields only other has.
            mine.GetDeltas(other, out var geometryTypeModified, out var additions, out var removals, out var schemaModified);

            Assert.True(geometryTypeModified);
            Assert.Equal(new[] { "added" }, additions.Select(f => f.Name));
            Assert.Equal(new[] { "removed" }, removals.Select(f => f.Name));
            Assert.Equal(new[] { "height" }, schemaModified.Select(f => f.Name));
        }

        /// <summary>
        /// Runs in both directions, so the change is found whichever side holds the AutoFieldModel.
        /// The same name and id under another class is reported as schema-modified, not as a
        /// removal plus an addition.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GetDeltasReportsAFieldWhoseTypeChanged(bool autofieldFirst)
        {
            var auto = new TemplateModel { Fields = new[] { Field<AutoFieldModel>("by", 1) } };
            var text = new TemplateModel { Fields = new[] { Field<TextFieldModel>("by", 1) } };

            (autofieldFirst ? auto : text).GetDeltas(autofieldFirst ? text : auto, out _, out var additions, out var removals, out var schemaModified);

            Assert.Empty(additions);
            Assert.Empty(removals);
            Assert.Equal(new[] { "by" }, schemaModified.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void GetUniqueFieldsDropsNamesThatDifferOnlyInCase()
        {
            // The later 'name' is dropped and the first spelling kept, with the remaining order
            // unchanged. A template with no fields set gives an empty sequence.
            var template = new TemplateModel { Fields = new[] { Field<TextFieldModel>("Name", 1), Field<TextFieldModel>("name", 2), Field<TextFieldModel>("other", 3) } };
            Assert.Equal(new[] { "Name", "other" }, template.GetUniqueFields().Select(f => f.Name));
            Assert.Empty(new TemplateModel().GetUniqueFields());
        }
    }
}

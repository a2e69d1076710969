/*
 * Checks that the gateway DTOs serialize with Newtonsoft.Json under LowercaseContractResolver and
 * read back intact: lowercase property names on the wire, enums written as numbers, geometries and
 * constructions read into their concrete classes, composite IDs joined and split on '|', and form
 * metadata read through typed properties. RoundTrip serializes once, parses the text into a
 * JObject to check names and values, and deserializes the same text, so each test checks both the
 * wire form and the object.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using GeometryType = Connect.Maps.WebAPI.DTOs.Template.GeoGeometryType;

namespace Brimeto.TFGateway.API.Tests
{
    public class GatewayJsonTests
    {
        /// <summary>
        /// Shared by the tests that read or write through these settings; the culture test builds
        /// its own resolver.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new LowercaseContractResolver()
        };

        /// <summary>
        /// Returns the deserialized copy and hands out the parsed JSON, both from the same text, so
        /// a name the writer lowercased is also one the reader accepts.
        /// </summary>
        private static T RoundTrip<T>(T value, out JObject json)
        {
            var text = JsonConvert.SerializeObject(value, Settings);
            json = JObject.Parse(text);
            return JsonConvert.DeserializeObject<T>(text, Settings);
        }

        [Fact]
        public void ProjectWithLayerTemplateAndConfiguration_RoundTripsWithLowercaseNames()
        {
            var project = new Project
            {
                Id = "eu|p1",
                Bounds = new ProjectBounds { LatitudeNorth = 52.5 },
                PostprocessingConfiguration = new PostprocessingConfiguration { TimeZone = "CET", PreferredBaseStations = new[] { new PreferredBaseStation { Name = "B1" } } },
                Layers = new[] { new Layer { Id = "L7", Template = new Template { GeometryType = GeometryType.Area, SeriesId = Guid.NewGuid(), TemplateModel = new JObject { ["name"] = "Trees" } } } }
            };

            var back = RoundTrip(project, out JObject json);

            // Nested names are lowercased too: LatitudeNorth is written as latitudenorth.
            Assert.Equal(52.5, (double)json["bounds"]["latitudenorth"]);
            // GeometryType.Area is written as the number 3, not as its name.
            Assert.Equal(3, (int)json["layers"][0]["template"]["geometrytype"]);
            Assert.Equal("CET", back.PostprocessingConfiguration.TimeZone);
            Assert.Equal("B1", back.PostprocessingConfiguration.PreferredBaseStations[0].Name);
            Assert.Equal(GeometryType.Area, back.Layers[0].Template.GeometryType);
            // The random SeriesId must come back equal, which checks how the template handles a
            // Guid.
            Assert.Equal(project.Layers[0].Template.SeriesId, back.Layers[0].Template.SeriesId);
            Assert.Equal("Trees", (string)back.Layers[0].Template.TemplateModel["name"]);
        }

        [Fact]
        public void PathChainCoordinateSystemAndErrorResponse_RoundTripWithLowercaseNames()
        {
            // Path here is the gateway DTO, not System.IO.Path, which this file does not import;
            // the chain nests three levels deep through Parent.
            var path = new Path { Id = "f1", Parent = new Path { Id = "eu|p1", Parent = new Path { Id = "eu", Type = "location" } } };
            var system = new CoordinateSystem
            {
                Csib = new sbyte[] { -3, 7 },
                CoordinateUnits = LinearUnit.USSurveyFoot,
                AngularCoordinateUnits = AngularUnit.Grad,
                ReferenceFrame = new ReferenceFrame { Epoch = 2010.0, Ellipsoid = new Ellipsoid { SemiMajorAxis = 6378137.0m } }
            };
            var error = new ApiErrorResponse
            {
                TrackingId = Guid.NewGuid(),
                InternalApiErrorResponse = new InternalApiErrorResponse { StatusCode = HttpStatusCode.NotFound, Content = new JObject { ["message"] = "gone" } }
            };

            var pathBack = RoundTrip(path, out JObject pathJson);
            var systemBack = RoundTrip(system, out JObject systemJson);
            var errorBack = RoundTrip(error, out JObject errorJson);

            // The type of the innermost parent survives two levels of nesting.
            Assert.Equal("location", (string)pathJson["parent"]["parent"]["type"]);
            Assert.Equal("eu", pathBack.Parent.Parent.Id);
            // LinearUnit.USSurveyFoot is written as its numeric value, 9003.
            Assert.Equal(9003, (int)systemJson["coordinateunits"]);
            // Negative sbyte values must read back unchanged.
            Assert.Equal(new sbyte[] { -3, 7 }, systemBack.Csib);
            Assert.Equal(AngularUnit.Grad, systemBack.AngularCoordinateUnits);
            Assert.Equal(6378137.0m, systemBack.ReferenceFrame.Ellipsoid.SemiMajorAxis);
            // HttpStatusCode.NotFound is written as 404.
            Assert.Equal(404, (int)errorJson["internalapierrorresponse"]["statuscode"]);
            Assert.Equal(error.TrackingId, errorBack.TrackingId);
            // Content is cast to JObject to get at its message.
            Assert.Equal("gone", (string)((JObject)errorBack.InternalApiErrorResponse.Content)["message"]);
        }

        [Fact]
        public void FormsPageWithGeometriesAndConstructions_RoundTrips()
        {
            var gnss = new GNSSConstruction { Id = "c1", ConstructionType = ConstructionType.Gnss, RequiredAccuracy = 0.02, OutputPositions = new List<Wgs84Position> { new Wgs84Position { Latitude = 48.1, Longitude = 11.5, Height = 520 } } };
            var arc = new CompoundConstruction
            {
                ConstructionType = ConstructionType.Arc,
                Constructions = new List<Construction> { new GNSSConstruction { ConstructionType = ConstructionType.Control, StartTime = 5 } },
                Parameters = new List<ConstructionParameter> { new ConstructionParameter { Value = 12.5, Accuracy = 0.1 } }
            };
            var page = new Forms
            {
                PageToken = "next",
                Items = new List<Form>
                {
                    new Form { Id = "a", Geometry = new Point { Coordinates = new[] { 11.5, 48.1 } }, Constructions = new List<Construction> { gnss } },
                    new Form { Id = "b", Geometry = new Line { Coordinates = new[] { new[] { 0.0, 0.0 }, new[] { 1.0, 1.0 } } }, Constructions = new List<Construction> { arc } },
                    new Form { Id = "c", Geometry = new Area { Coordinates = new[] { new[] { new[] { 0.0, 0.0 }, new[] { 1.0, 0.0 }, new[] { 0.0, 1.0 } } } } }
                }
            };

            var back = RoundTrip(page, out JObject json);

            // The Line geometry of item b is written with type 2; the IsType checks below show
            // that each geometry comes back as its own class, with its own nesting of coordinates.
            Assert.Equal(2, (int)json["items"][1]["geometry"]["type"]);
            Assert.Equal("next", back.PageToken);
            Assert.Equal(48.1, Assert.IsType<Point>(back.Items[0].Geometry).Coordinates[1]);
            Assert.Equal(1.0, Assert.IsType<Line>(back.Items[1].Geometry).Coordinates[1][0]);
            Assert.Equal(3, Assert.IsType<Area>(back.Items[2].Geometry).Coordinates[0].Length);
            // Constructions are held in a List<Construction>, so IsType shows that the concrete
            // class was restored.
            var gnssBack = Assert.IsType<GNSSConstruction>(back.Items[0].Constructions[0]);
            Assert.Equal(0.02, gnssBack.RequiredAccuracy);
            Assert.Equal(520, gnssBack.OutputPositions[0].Height);
            var arcBack = Assert.IsType<CompoundConstruction>(back.Items[1].Constructions[0]);
            Assert.Equal(ConstructionType.Arc, arcBack.ConstructionType);
            Assert.Equal(12.5, arcBack.Parameters[0].Value);
            // A construction nested in a compound one is restored as its own concrete class too.
            var nested = Assert.IsType<GNSSConstruction>(arcBack.Constructions[0]);
            Assert.Equal(ConstructionType.Control, nested.ConstructionType);
            Assert.Equal(5, nested.StartTime);
            // A form written without constructions reads back null, not an empty list.
            Assert.Null(back.Items[2].Constructions);
        }

        [Fact]
        public void Form_ReadsTypesGivenByName()
        {
            // Here the geometry type and the construction type are names, not numbers, and
            // constructionType is camel-case; both are still read.
            var form = JsonConvert.DeserializeObject<Form>("{\"geometry\":{\"type\":\"Line\",\"coordinates\":[[1,2],[3,4]]},\"constructions\":[{\"constructionType\":\"Cone\"}]}", Settings);

            Assert.Equal(3.0, Assert.IsType<Line>(form.Geometry).Coordinates[1][0]);
            // The name Cone gives a CompoundConstruction.
            Assert.Equal(ConstructionType.Cone, Assert.IsType<CompoundConstruction>(form.Constructions[0]).ConstructionType);
        }

        [Fact]
        public void CompositeIds_BuildAndParse()
        {
            // A composite ID is the location, the project and the item IDs joined with '|'.
            Assert.Equal("eu|p1", ConnectCompositeId.ConnectCompositeIdFromProjectId("eu", "p1"));
            Assert.Equal("eu|p1|a|b", ConnectCompositeId.ConnectCompositeIdFromConnectIds("eu", "p1", new[] { "a", "b" }));

            // Building from one ID and splitting again gives back the ID together with its
            // location and project.
            var id = ConnectCompositeId.ConnectIdFromConnectCompositeId(ConnectCompositeId.ConnectCompositeIdFromConnectId("eu", "p1", "L7"), out string location, out string projectId);
            Assert.Equal(new[] { "L7", "eu", "p1" }, new[] { id, location, projectId });
            Assert.Equal(new[] { "a", "b" }, ConnectCompositeId.ConnectIdsFromConnectCompositeId("eu|p1|a|b", out location, out projectId));
            // With only a location, the optional split gives an empty list, the location and a
            // null project.
            Assert.Empty(ConnectCompositeId.OptionalConnectIdsFromConnectCompositeId("eu", out location, out projectId));
            Assert.Equal("eu", location);
            Assert.Null(projectId);
        }

        [Fact]
        public void Names_LowercaseTheSameInATurkishCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("tr-TR");
            try
            {
                // A resolver of its own, since one that already named Path keeps those names.
                var json = JObject.Parse(JsonConvert.SerializeObject(new Path { Id = "f1" }, new JsonSerializerSettings { ContractResolver = new LowercaseContractResolver() }));
                Assert.Equal("f1", (string)json["id"]);
            }
            finally
            {
                // The culture is restored in finally, because the CurrentCulture set here would
                // otherwise stay on this thread for later tests.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FormMetadata_ReadsTypedAfterRoundTrip()
        {
            var form = new Form { LayerId = "eu|p1|L7", DigitizedCount = 3, WorstHDOP = 1.5, IntegrationArcGisObjectId = 42, LastChangeUtc = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc) };
            // Each Collection_ value is stored as a bare ID and read back prefixed with the
            // location and project taken from LayerId.
            form.SetMetadata(Form.Collection_WorkspaceId, "w9");
            form.SetMetadata(Form.Collection_TodoId, "t2");
            form.SetMetadata(Form.Collection_TemplateId, "tp");
            form.SetMetadata(Form.Collection_SessionId, "s4");
            form.AddTag(Form.Tag_IsDownloaded);

            var back = RoundTrip(form, out JObject json);

            // Setting LayerId to eu|p1|L7 also stored its project, p1, under common_projectId.
            Assert.Equal("p1", (string)json["metadata"]["common_projectId"]);
            Assert.Equal(3, back.DigitizedCount);
            Assert.Equal(1.5, back.WorstHDOP);
            Assert.Equal(42, back.IntegrationArcGisObjectId);
            Assert.Equal(form.LastChangeUtc, back.LastChangeUtc);
            Assert.Equal(new[] { "eu|p1", "eu|p1|w9", "eu|p1|t2", "eu|p1|L7", "eu|p1|tp", "eu|p1|s4" },
                new[] { back.RootPathId, back.ProjectId, back.TaskId, back.LayerId, back.TemplateId, back.SessionId });
            Assert.True(back.IsDownloaded);

            // The gateway writes a whole-number double without a fraction; it reads as long.
            var sent = JsonConvert.DeserializeObject<Form>("{\"metadata\":{\"processing_length\":12,\"common_worstVertical\":2}}", Settings);
            Assert.Equal(12.0, sent.Length);
            Assert.Equal(2.0, sent.WorstVertical);
        }

        [Fact]
        public void Factories_PickTheConcreteClass()
        {
            Assert.IsType<Line>(Geometry.Create(GeometryType.Line));
            // Both the enum form and the name form of Construction.Create set ConstructionType on
            // the instance they return: Control gives a GNSSConstruction, and Plane a
            // CompoundConstruction.
            var control = Assert.IsType<GNSSConstruction>(Construction.Create(ConstructionType.Control));
            Assert.Equal(ConstructionType.Control, control.ConstructionType);
            var plane = Assert.IsType<CompoundConstruction>(Construction.Create("Plane"));
            Assert.Equal(ConstructionType.Plane, plane.ConstructionType);
        }

        [Fact]
        public void BareId_WhereCompositeIsNeeded_GivesNull()
        {
            // LayerId needs a composite ID; a bare one is dropped, so LayerId reads null and no
            // location is stored.
            var form = new Form { LayerId = "L7" };

            Assert.Null(form.LayerId);
            Assert.Null(form.GetMetdata<string>(Form.Common_Location));
            Assert.Null(ConnectCompositeId.ConnectIdFromConnectCompositeId("L7", out string location, out string projectId));
            Assert.Null(location);
            // Unlike the optional split of a location-only ID, the required split of eu|p1, which
            // has no item IDs, returns null.
            Assert.Null(ConnectCompositeId.ConnectIdsFromConnectCompositeId("eu|p1", out location, out projectId));
        }

        [Fact]
        public void UnknownConstructionName_Throws()
        {
            // Names match case-sensitively: gnss fails even though Gnss is a construction type.
            Assert.Throws<ArgumentException>(() => Construction.Create("Spiral"));
            Assert.Throws<ArgumentException>(() => Construction.Create("gnss"));
            // An unknown name inside JSON also fails with ArgumentException when deserializing.
            Assert.Throws<ArgumentException>(() => JsonConvert.DeserializeObject<Form>("{\"constructions\":[{\"constructiontype\":\"Spiral\"}]}", Settings));
            // An undefined enum value throws Exception itself, since Assert.Throws does not accept
            // subclasses.
            Assert.Throws<Exception>(() => Construction.Create((ConstructionType)99));
        }

        [Fact]
        public void MissingMetadataKey_ReadsDefault()
        {
            var form = new Form();
            // A form with no metadata reads counts as 0 and IDs as null.
            Assert.Equal(0, form.PostProcessedCount);
            Assert.Null(form.RootPathId);

            form.SetMetadata(Form.Common_Location, "eu");
            // A missing key reads as the default of the type asked for: 0 for int.
            Assert.Equal(0, form.GetMetdata<int>("no_such_key"));
            Assert.Null(form.AverageVertical);
            Assert.Null(form.LastChangeUtc);
            // With a location but no project, TaskId still reads null.
            Assert.Null(form.TaskId);
        }
    }
}

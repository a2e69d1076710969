/*
 * Writes the coordinate system information blob (CSIB) that CsibReader reads, field by field in the
 * reader's order: header and version, names, the datum block by transformation type, the projection
 * block by the zone's projection type, the geoid block, the optional records, extents, units and the
 * UTF-16 names. A field that no component carries gets the reader's "none" value: an empty string,
 * a zero double, a zero type or presence byte, the flag 15 for an absent third grid string.
 * Parameter values are written as the components hold them (degrees, metres, the CSD's rotation and
 * scale units). A unit byte is the 1-based position of the unit among the LinearUnit values in
 * ascending order, 0 for none; projectionUnits holds the horizontal unit's EPSG code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Serializers
{
	internal static class CsibWriter
	{
		const byte _nullByte = 0;

		internal static sbyte[] WriteCSIB(object unused, Zone zone, Datum datum, DatumTransformation datumTransformation,
			Ellipsoid ellipsoid, Geoid geoid, LinearUnit? hunit, LinearUnit? vunit)
		{
			var datumType = GetDatumType(datumTransformation);
			var projType = GetProjectionType(zone);
			double a = (double)ellipsoid.SemiMajorAxis;
			double b = (double)ellipsoid.SemiMinorAxis;
			LinearUnit? horizontal = hunit ?? zone?.HorizontalUnits;
			LinearUnit? vertical = vunit ?? zone?.VerticalUnits;
			byte addGeoid = (byte)(geoid != null ? 1 : 0);

			using (var ms = new MemoryStream())
			{
				using (var bw = new BinaryWriter(ms))
				{
					bw.Write(Encoding.ASCII.GetBytes("TNL CSIB"));
					bw.Write(11.0); // Version number

					WriteString(bw, zone?.DisplayName); // utenName
					WriteString(bw, null); // ueDescription
					WriteString(bw, zone?.Name); // localName
					WriteString(bw, null); // lncDescription
					WriteString(bw, null); // lnCatalog
					WriteString(bw, geoid?.GridFileName);
					bw.Write(new byte[24]); // extensions
					bw.Write((byte)1); // grid data in external files

					bw.Write((byte)datumType);
					WriteString(bw, null); // datumDescription
					WriteString(bw, null); // datumCatalog
					WriteString(bw, datum.Name);
					WriteString(bw, geoid?.Name);
					WriteString(bw, ellipsoid.Name);
					WriteString(bw, null); // ellipseCatalog
					bw.Write(a);
					bw.Write(a == b ? 0.0 : a / (a - b));
					WriteDatum(bw, datumType, datumTransformation);

					bw.Write((byte)projType);
					if (projType != Csib.ProjectionType.NULL_PRJ)
					{
						WriteString(bw, zone.Name); // projection
						WriteString(bw, null); // prjCatalog
						bw.Write(Number(zone.Parameters, "OriginLongitude"));
						bw.Write(Number(zone.Parameters, "OriginLatitude"));
						bw.Write(Math.Sqrt((a * a - b * b) / (a * a)));
						bw.Write(a);
						bw.Write(b);
						bw.Write(0.0); // dSemiMajRt
						bw.Write(0.0); // dEccenRt
						bw.Write(0.0); // dFlatteningRt
						bw.Write(_nullByte); // no Helmert parameters
						bw.Write(addGeoid);
						bw.Write(_nullByte); // unitScale
						bw.Write(horizontal.HasValue ? (double)horizontal.Value : 0.0);
						WriteProjection(bw, zone);
					}

					bw.Write((byte)(geoid != null ? Csib.GeoidType.GRID_GCM : Csib.GeoidType.NULL_GCM));
					if (geoid != null)
					{
						WriteString(bw, null); // cvtCatalog
						WriteString(bw, null); // cvtName
						WriteString(bw, null); // geocvtCatalog
						WriteString(bw, geoid.Name); // geocvtName
						WriteString(bw, geoid.GridFileName);
					}

					// user record, user network, user datum, user route projection: all absent
					bw.Write(new byte[4]);

					Extents extents = zone?.Extents ?? datum.Extents;
					bw.Write(extents?.MaxLon ?? 0.0);
					bw.Write(extents?.MinLon ?? 0.0);
					bw.Write(extents?.MaxLat ?? 0.0);
					bw.Write(extents?.MinLat ?? 0.0);

					bw.Write(UnitCode(horizontal));
					bw.Write(_nullByte); // scaleUnit
					bw.Write(UnitCode(vertical));
					bw.Write(_nullByte); // dispHoriUnit
					bw.Write(_nullByte); // dispScaleUnit
					bw.Write(_nullByte); // dispVertUnit
					bw.Write(_nullByte); // angularUnit

					WriteUnicodeString(bw, null); // datumDescr
					WriteUnicodeString(bw, datum.Name); // localDatumName
					WriteUnicodeString(bw, zone?.DisplayName); // umtenName
					WriteUnicodeString(bw, null); // ueumtDescription
					WriteUnicodeString(bw, null); // lncDescr
					WriteUnicodeString(bw, null); // mtnDescription
					WriteUnicodeString(bw, geoid?.Name); // geocvtName
					WriteUnicodeString(bw, null); // uprjDescr
					WriteUnicodeString(bw, zone?.Name); // projection
					WriteUnicodeString(bw, null); // cvtName
					WriteUnicodeString(bw, null); // umtName
					WriteUnicodeString(bw, zone?.Name); // hzName
					WriteUnicodeString(bw, geoid?.Name); // htName
					bw.Write(addGeoid);

					// unitsSpecial, cunSigExpl, cunSignr, dunSigExpl, dunSignr, grpHzSignExpl
					for (int i = 0; i < 6; i++)
						WriteString(bw, null);
				}
				return ms.ToSByteArray();
			}
		}

		private static Csib.DatumType GetDatumType(DatumTransformation transformation)
		{
			if (transformation == null)
				return Csib.DatumType.NULL_DCM;
			switch (transformation.TransformationType)
			{
				case TransformationType.Molodensky: return Csib.DatumType.MOL_DCM;
				case TransformationType.SevenParameter: return Csib.DatumType.SEV_DCM;
				case TransformationType.MultipleRegression: return Csib.DatumType.MR_DCM;
				case TransformationType.GridDatum: return Csib.DatumType.GRID_DCM;
				default:
					throw new NotSupportedException(string.Format("Transformation type {0} has no CSIB block", transformation.TransformationType));
			}
		}

		private static Csib.ProjectionType GetProjectionType(Zone zone)
		{
			if (zone == null)
				return Csib.ProjectionType.NULL_PRJ;
			switch (zone.ProjectionType)
			{
				case ProjectionType.TransverseMercator: return Csib.ProjectionType.TM_PRJ;
				case ProjectionType.ProjectionGrid: return Csib.ProjectionType.GRID_PRJ;
				case ProjectionType.Lambert1Parallel:
				case ProjectionType.Lambert2Parallel: return Csib.ProjectionType.LCC_PRJ;
				case ProjectionType.StereographicDouble: return Csib.ProjectionType.SD_PRJ;
				case ProjectionType.ObliqueMercatorAngle:
				case ProjectionType.ObliqueMercatorTwoPoints: return Csib.ProjectionType.OM_PRJ;
				case ProjectionType.ObliqueConformalCylindrical: return Csib.ProjectionType.OCC_PRJ;
				case ProjectionType.PolarStereographic: return Csib.ProjectionType.PS_PRJ;
				case ProjectionType.RDStereographic: return Csib.ProjectionType.RDS_PRJ;
				case ProjectionType.AlbersEqualAreaConic: return Csib.ProjectionType.ALBERS_PRJ;
				case ProjectionType.Krovak: return Csib.ProjectionType.KROVAK_PRJ;
				case ProjectionType.CassiniSoldner: return Csib.ProjectionType.CAS_PRJ;
				case ProjectionType.HungarianEOV: return Csib.ProjectionType.HNGRY_PRJ;
				case ProjectionType.NewZealandMapGrid: return Csib.ProjectionType.NZMG_PRJ;
				case ProjectionType.UnitedKingdomNationalGrid: return Csib.ProjectionType.UKNG_PRJ;
				case ProjectionType.SnakeGrid: return Csib.ProjectionType.SNAKE_PRJ;
				default:
					throw new NotSupportedException(string.Format("Projection type {0} has no CSIB block", zone.ProjectionType));
			}
		}

		/// <summary>
		/// The datum parameters that CsibReader.ReadDatum consumes for the type.
		/// </summary>
		private static void WriteDatum(BinaryWriter bw, Csib.DatumType type, DatumTransformation transformation)
		{
			switch (type)
			{
				case Csib.DatumType.MOL_DCM:
				case Csib.DatumType.SEV_DCM:
					var names = type == Csib.DatumType.MOL_DCM
						? new[] { "TranslationX", "TranslationY", "TranslationZ" }
						: new[] { "TranslationX", "TranslationY", "TranslationZ", "RotationX", "RotationY", "RotationZ", "Scale" };
					foreach (string name in names)
						bw.Write(Number(transformation.Parameters, name));
					break;
				case Csib.DatumType.MR_DCM:
					WriteString(bw, null); // datumCatalog
					break;
				case Csib.DatumType.GRID_DCM:
					WriteString(bw, Text(transformation.Parameters, "GridFileName")); // A to B
					WriteString(bw, null); // B to A
					bw.Write((sbyte)15); // no third grid
					break;
			}
		}

		/// <summary>
		/// The type-specific projection parameters that CsibReader.ReadProjection consumes.
		/// </summary>
		private static void WriteProjection(BinaryWriter bw, Zone zone)
		{
			var p = zone.Parameters;
			switch (zone.ProjectionType)
			{
				case ProjectionType.AlbersEqualAreaConic:
					bw.Write(Number(p, "NorthParallel"));
					bw.Write(Number(p, "SouthParallel"));
					break;
				case ProjectionType.Krovak:
					bw.Write(0.0); // offset
					break;
				case ProjectionType.ProjectionGrid:
				case ProjectionType.UnitedKingdomNationalGrid:
					WriteString(bw, null); // catalog
					WriteString(bw, Text(p, "GridFileName"));
					break;
				case ProjectionType.SnakeGrid:
					WriteString(bw, zone.SnakeGridFile);
					break;
				case ProjectionType.Lambert1Parallel:
					bw.Write((byte)1);
					break;
				case ProjectionType.Lambert2Parallel:
					bw.Write((byte)2);
					bw.Write(Number(p, "NorthParallel"));
					bw.Write(Number(p, "SouthParallel"));
					break;
				case ProjectionType.ObliqueMercatorAngle:
					bw.Write((byte)1);
					bw.Write(new byte[2]);
					bw.Write(Number(p, "Azimuth"));
					break;
				case ProjectionType.ObliqueMercatorTwoPoints:
					bw.Write((byte)2);
					bw.Write(new byte[2]);
					foreach (string name in new[] { "Point1Latitude", "Point1Longitude", "Point2Latitude", "Point2Longitude" })
						bw.Write(Number(p, name));
					break;
			}
		}

		private static string Text(Dictionary<string, string> parameters, string name)
		{
			return parameters.TryGetValue(name, out string value) ? value : null;
		}

		/// <summary>
		/// A parameter as a number, read as degrees-minutes-seconds when it holds spaces; 0 when absent.
		/// </summary>
		private static double Number(Dictionary<string, string> parameters, string name)
		{
			string value = Text(parameters, name);
			if (string.IsNullOrEmpty(value))
				return 0.0;
			return value.Contains(" ") ? SerializerUtilities.ConvertDMS(value) : double.Parse(value, CultureInfo.InvariantCulture);
		}

		private static byte UnitCode(LinearUnit? unit)
		{
			return unit.HasValue ? (byte)(Array.IndexOf(Enum.GetValues(typeof(LinearUnit)), unit.Value) + 1) : _nullByte;
		}

		private static void WriteString(BinaryWriter bw, string txt)
		{
			if (!string.IsNullOrEmpty(txt))
			{
				bw.Write(Encoding.ASCII.GetBytes(txt));
			}
			bw.Write(_nullByte);
		}

		private static void WriteUnicodeString(BinaryWriter bw, string txt)
		{
			if (!string.IsNullOrEmpty(txt))
			{
				bw.Write(Encoding.Unicode.GetBytes(txt));
			}
			bw.Write((ushort)0);
		}
	}
}

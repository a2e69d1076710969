/*
 * Checks that a byte array is a well-formed CSIB record by reading it front to back in one pass,
 * field by field. Whether later sections are present, and how long they are, depends on type bytes
 * and flags read earlier. ReadDatum, ReadProjection and ReadGeoid must therefore be called exactly
 * where they are, so the reader is left at the next field. Parsed values are only logged or
 * discarded. The result is true when the whole record was read and false when anything threw, with
 * the message logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brimeto.Geospatial.Cscm.Serializers {
  internal class CsibReader {
    internal bool ReadCSIB(byte[] csibData) {
      try {
        using (var ms = new MemoryStream(csibData)) {
          using (BinaryReader br = new BinaryReader(ms)) {
            // The first 8 bytes must decode to exactly this text; shorter data yields a shorter
            // string and fails the same way.
            string header = Encoding.ASCII.GetString(br.ReadBytes(8));
            if (header != "TNL CSIB") {
              throw new Exception("Invalid CSIB header");
            }

            // The version is stored as an 8-byte double and must equal 11 exactly.
            double version = br.ReadDouble();

            if (version != 11) {
              throw new Exception("Supporting only CSIB version 11.");
            }

            // These and all later ReadString fields are NUL-terminated, so no field past this
            // point has a fixed offset.
            string utenName = ReadString(br);
            string ueDescription = ReadString(br);
            string localName = ReadString(br);
            string lncDescription = ReadString(br);
            string lnCatalog = ReadString(br);
            string geoidFile = ReadString(br);

            // These 24 bytes are skipped unread.
            byte[] extensions = br.ReadBytes(24);

            byte gridStorage = br.ReadByte();

            // Only the value 1 is accepted; any other value ends the parse with false.
            if (gridStorage != 1) {
              throw new Exception("Supporting only external storage for grid data");
            }

            // The byte is cast with no range check; a value with no matching case in ReadDatum
            // reaches its default branch and throws.
            var datumType = (Csib.DatumType)br.ReadByte();
            string datumDescription = ReadString(br);
            string datumCatalog = ReadString(br);
            string localDatumName = ReadString(br);
            string geoidName = ReadString(br);
            string ellipse = ReadString(br);
            string ellipseCatalog = ReadString(br);
            double smaj = br.ReadDouble();
            double finv = br.ReadDouble();
            Log.Write("names: {0}, {1}, {2}", utenName, localName, localDatumName);
            Log.Write("ellipsoid: {0}, {1}, {2}", ellipse, smaj, finv);

            // The length of the datum parameters depends on datumType, so this call must come
            // before the projection byte is read.
            ReadDatum(br, datumType);
            
            var projType = (Csib.ProjectionType)br.ReadByte();
            Log.Write("projection type: {0}", projType);

            // NULL_PRJ means the whole projection block is absent and the next byte is already the
            // geoid type.
            if (projType != Csib.ProjectionType.NULL_PRJ) {
              // unlocalized
              string projection = ReadString(br);
              string prjCatalog = ReadString(br);
              double clonglatRt = br.ReadDouble();
              double cParallelRt = br.ReadDouble();
              double ellipsoidEccen = br.ReadDouble();
              double ellipsoidRadius = br.ReadDouble();
              double polarRadius = br.ReadDouble();

              Log.Write("Projection: {0}, {1}, {2}, {3}, {4}, {5}", projection, clonglatRt, cParallelRt,
                ellipsoidEccen, ellipsoidRadius, polarRadius);

              double dSemiMajRt = br.ReadDouble();
              double dEccenRt = br.ReadDouble();
              double dFlatteningRt = br.ReadDouble();
              byte faHasHelmertParameters = br.ReadByte();

              Log.Write("            {0}, {1}, {2}, {3}", dSemiMajRt, dEccenRt, dFlatteningRt, faHasHelmertParameters);

              // When the flag is nonzero, one type byte and three doubles follow, 25 bytes; when
              // it is zero they are absent.
              if (faHasHelmertParameters != 0) {
                byte iHelmertType = br.ReadByte();
                double dXTranslationRT = br.ReadDouble();
                double dYTranslationRT = br.ReadDouble();
                double dZTranslationRT = br.ReadDouble();
              }
              byte addGeidHt = br.ReadByte();
              byte unitScale = br.ReadByte();
              double projectionUnits = br.ReadDouble();

              // The type-specific projection parameters come after the shared block, so this call
              // must follow the unit fields.
              ReadProjection(br, projType);
            }

            var geoidType = (Csib.GeoidType)br.ReadByte();

            // With NULL_GCM neither the four strings nor the geoid parameters are present.
            if (geoidType != Csib.GeoidType.NULL_GCM) {
              string cvtCatalog = ReadString(br);
              string cvtName = ReadString(br);
              string geocvtCatalog = ReadString(br);
              string geocvtName = ReadString(br);

              ReadGeoid(br, geoidType);
            }

            // Each of the four optional records starts with a presence byte, and a zero byte means
            // the record is absent. Present records carry fixed spare blocks of 48, 40 and 112
            // bytes, and the last has none.
            if (br.ReadByte() != 0) {
              // user record
              string userRouteId = ReadString(br);
              string userRouteName = ReadString(br);
              byte[] userSpare = br.ReadBytes(48);
            }
            
            if (br.ReadByte() != 0) {
              // user network, linear corr
              string netRouteId = ReadString(br);
              string netRouteName = ReadString(br);
              byte[] netSpare = br.ReadBytes(40);
            }

            if (br.ReadByte() != 0) {
              // user datum
              string udtCatalog = ReadString(br);
              string udtName = ReadString(br);
              byte[] udtSpare = br.ReadBytes(112);
            }

            if (br.ReadByte() != 0) {
              // user route_prj
              string rprojRouteName = ReadString(br);
              string rprojCatalog = ReadString(br);
              string rprojName = ReadString(br);
            }

            // extents
            double deExtentEast = br.ReadDouble();
            double deExtentWest = br.ReadDouble();
            double deExtentNorth = br.ReadDouble();
            double deExtentSouth = br.ReadDouble();
            // The four doubles above are in the order east, west, north, south, and seven
            // single-byte unit codes follow them.
            Log.Write("extents: {0}, {1}, {2}, {3}", deExtentEast, deExtentWest, deExtentNorth, deExtentSouth);

            // units
            byte horiUnit = br.ReadByte();
            byte scaleUnit = br.ReadByte();
            byte vertUnit = br.ReadByte();
            byte dispHoriUnit = br.ReadByte();
            byte dispScaleUnit = br.ReadByte();
            byte dispVertUnit = br.ReadByte();
            byte angularUnit = br.ReadByte();
            
            Log.Write("units: {0}, {1}, {2}, {3}", horiUnit, scaleUnit, vertUnit, angularUnit);

            // unicode section
            string datumDescrUnicode = ReadUnicodeString(br);
            // Starting with the string above, thirteen UTF-16 strings follow, each ended by a
            // two-byte zero.
            string localDatumNameUnicode = ReadUnicodeString(br);
            string umtenNameUnicode = ReadUnicodeString(br);
            string ueumtDescriptionUnicode = ReadUnicodeString(br);
            
            string lncDescrUnicode = ReadUnicodeString(br);
            string mtnDescriptionUnicode = ReadUnicodeString(br);
            string geocvtNameUnicode = ReadUnicodeString(br);

            string uprjDescrUnicode = ReadUnicodeString(br);
            string projectionUnicode = ReadUnicodeString(br);

            string cvtNameUnicode = ReadUnicodeString(br);
            string umtNameUnicode = ReadUnicodeString(br);
            string hzNameUnicode = ReadUnicodeString(br);
            string htNameUnicode = ReadUnicodeString(br);

            Log.Write("UNames: {0}, {1}, {2}, {3}", localDatumNameUnicode, lncDescrUnicode, projectionUnicode, mtnDescriptionUnicode);

            byte addGeoidUnicode = br.ReadByte();
            
            // The record ends with six more ASCII strings; any bytes after them are not read.
            string unitsSpecial = ReadString(br);
            string cunSigExpl = ReadString(br);
            string cunSignr = ReadString(br);
            string dunSigExpl = ReadString(br);
            string dunSignr = ReadString(br);
            string grpHzSignExpl = ReadString(br);
          }

          // Reached only when every field above was read without an exception.
          return true;
        }
      } catch (Exception ex) {
        // Reading past the end of csibData throws from ReadByte or ReadDouble and lands here, as
        // do the header, version, storage and unsupported-type checks.
        Log.Write(ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Collects bytes up to a zero byte, which is consumed but not returned. A leading zero gives
    /// an empty string, a missing terminator throws EndOfStreamException, and bytes above 127
    /// decode as question marks.
    /// </summary>
    private string ReadString(BinaryReader br) {
      var bytes = new List<byte>();
      for (byte x = br.ReadByte(); x != 0; x = br.ReadByte()) {
        bytes.Add(x);
      }
      return Encoding.ASCII.GetString(bytes.ToArray());
    }

    private string ReadUnicodeString(BinaryReader br) {
      var bytes = new List<byte>();
      // Reads two bytes at a time and stops only on a pair that is all zero, so a single zero byte
      // inside a character does not end the string. At the end of the data ReadBytes returns fewer
      // than two bytes, and indexing x throws IndexOutOfRangeException.
      for (var x = br.ReadBytes(2); x[0] != 0 || x[1] != 0; x = br.ReadBytes(2)) {
        bytes.AddRange(x);
      }
      return Encoding.Unicode.GetString(bytes.ToArray());
    }

    /// <summary>
    /// Consumes the datum parameters, whose layout depends on type: three doubles for MOL_DCM,
    /// seven for SEV_DCM, one string for MR_DCM, two or three strings for GRID_DCM and nothing for
    /// NULL_DCM.
    /// </summary>
    private void ReadDatum(BinaryReader br, Csib.DatumType type) {

      switch (type) {
        case Csib.DatumType.MOL_DCM: {
          double translationX = br.ReadDouble();
          double translationY = br.ReadDouble();
          double translationZ = br.ReadDouble();
          Log.Write("Molodensky: {0}, {1}, {2}", translationX, translationY, translationZ);
          break;
        }

        case Csib.DatumType.SEV_DCM: {
          double translationX = br.ReadDouble();
          double translationY = br.ReadDouble();
          double translationZ = br.ReadDouble();
          double rotationX = br.ReadDouble();
          double rotationY = br.ReadDouble();
          double rotationZ = br.ReadDouble();
          double scale = br.ReadDouble();
          Log.Write("Seven: {0}, {1}, {2}, {3}, {4}, {5}, {6}", translationX, translationY, translationZ, rotationX, rotationY, rotationZ, scale);
          break;
        }

        case Csib.DatumType.MR_DCM: {
          string datumCatalog = ReadString(br);
          Log.Write("MR: {0}", datumCatalog);
          break;
        }

        case Csib.DatumType.GRID_DCM: {
          string dirAToBIndex = ReadString(br);
          string indexBToAIndex = ReadString(br);
          sbyte hasIndexAToBIndex = br.ReadSByte();
          string indexAToBIndex = string.Empty;
          // The third string is present unless the signed flag byte equals 15, in which case
          // indexAToBIndex stays empty.
          if (hasIndexAToBIndex != 15) {
            indexAToBIndex = ReadString(br);
          }
          Log.Write("Grid: {0}, {1}, {2}", dirAToBIndex, indexBToAIndex, indexAToBIndex);
          break;
        }

        case Csib.DatumType.NULL_DCM: {
          break;
        }

        // Any other value, including one outside the enum, throws, and ReadCSIB then returns
        // false.
        default:
          throw new Exception(string.Format("Datum type {0} is not supported", type));
      }
    }

    /// <summary>
    /// Consumes the parameters that follow the shared projection block. Many types carry none and
    /// only break, but each still needs its case, because unlisted values fall to default and
    /// throw. NULL_PRJ never arrives here, since ReadCSIB checks for it first.
    /// </summary>
    private void ReadProjection(BinaryReader br, Csib.ProjectionType type) {

      switch (type) {
        case Csib.ProjectionType.CAS_PRJ: {
          break;
        }

        case Csib.ProjectionType.MERC_PRJ: {
          break;
        }

        case Csib.ProjectionType.NZMG_PRJ: {
          break;
        }

        case Csib.ProjectionType.OCC_PRJ: {
          break;
        }

        case Csib.ProjectionType.OS_PRJ: {
          break;
        }

        case Csib.ProjectionType.PS_PRJ: {
          break;
        }

        case Csib.ProjectionType.RDS_PRJ: {
          break;
        }

        case Csib.ProjectionType.TM_PRJ: {
          break;
        }

        case Csib.ProjectionType.ALBERS_PRJ: {
          double northParallel = br.ReadDouble();
          double southParallel = br.ReadDouble();
          break;
        }

        case Csib.ProjectionType.DNMRK_PRJ: {
          byte a = br.ReadByte();
          break;
        }

        case Csib.ProjectionType.GRID_PRJ: {
          string catalog = ReadString(br);
          string name = ReadString(br);
          break;
        }

        case Csib.ProjectionType.HNGRY_PRJ: {
          break;
        }

        case Csib.ProjectionType.SD_PRJ: {
          break;
        }

        case Csib.ProjectionType.KROVAK_PRJ: {
          double offset = br.ReadDouble();
          break;
        }

        case Csib.ProjectionType.LCC_PRJ: {
          // Two doubles follow only when the count byte is 2; any other count has no further
          // bytes.
          byte numParallels = br.ReadByte();
          if (numParallels == 2) {
            double northParallel = br.ReadDouble();
            double southParallel = br.ReadDouble();
            Log.Write("Lambert2Parallel: {0}, {1}", northParallel, southParallel);
          } else {
            Log.Write("Lambert1Parallel");
          }
          break;
        }

        case Csib.ProjectionType.OM_PRJ: {
          // Three bytes come first, then four doubles when angleType is 2 or a single double
          // otherwise, so the block is 35 or 11 bytes.
          byte angleType = br.ReadByte();
          byte one = br.ReadByte();
          byte two = br.ReadByte();
          if (angleType == 2) {
            double latOne = br.ReadDouble();
            double longOne = br.ReadDouble();
            double latTwo = br.ReadDouble();
            double longTwo = br.ReadDouble();
            Log.Write("ObliqueMerc 2 pt: {0}, {1}, {2}, {3}, {4}, {5}", one, two, latOne, longOne, latTwo, longTwo);
          } else {
            double angle = br.ReadDouble();
            Log.Write("ObliqueMercAngle: {0}, {1}, {2}", one, two, angle);
          }
          break;
        }

        case Csib.ProjectionType.PLANE_PRJ: {
          double a = br.ReadDouble();
          double b = br.ReadDouble();
          double c = br.ReadDouble();
          break;
        }

        case Csib.ProjectionType.SITE_PRJ: {
          // Ten doubles, 80 bytes, are read into the array and not used further.
          double[] values = new double[10];

          for (int i = 0; i < 10; ++i) {
            values[i] = br.ReadDouble();
          }
          break;
        }

        case Csib.ProjectionType.SNAKE_PRJ: {
          string name = ReadString(br);
          break;
        }

        case Csib.ProjectionType.UKNG_PRJ: {
          string catalog = ReadString(br);
          string name = ReadString(br);
          break;
        }

        default:
          throw new Exception(string.Format("projection type {0} is not supported", type));
      }
    }

    /// <summary>
    /// Consumes the geoid parameters: one double for CONST_GCM, one string for GRID_GCM and seven
    /// doubles for SITE_GCM. The caller filters out NULL_GCM, and any other value throws.
    /// </summary>
    private void ReadGeoid(BinaryReader br, Csib.GeoidType type) {

      switch (type) {
        case Csib.GeoidType.CONST_GCM: {
          double offset = br.ReadDouble();
          break;
        }

        case Csib.GeoidType.GRID_GCM: {
          string name = ReadString(br);
          break;
        }

        case Csib.GeoidType.SITE_GCM: {
          double b1000 = br.ReadDouble();
          double a250 = br.ReadDouble();
          double f100 = br.ReadDouble();
          double d80 = br.ReadDouble();
          double e30 = br.ReadDouble();
          double c8 = br.ReadDouble();
          double kdata = br.ReadDouble();
          
          break;
        }

        default:
          throw new Exception(string.Format("Geoid type {0} is not supported", type));
      }
    }
  }
}

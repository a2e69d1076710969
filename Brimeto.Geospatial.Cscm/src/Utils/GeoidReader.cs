/*
 * Reads the fixed binary header at the start of a geoid grid file to get either its coverage box
 * or its stored name. Both methods first check the stream length. They then read a two-byte size
 * field and a 14-byte ASCII ID that must match GgfID before anything else is read. Each call wraps
 * the stream in a BinaryReader that is disposed at the end, which also closes the caller's stream,
 * so every call needs a fresh stream positioned at the header start. Any read failure is caught
 * and returns null.
 */
using System;
using System.IO;
using System.Text;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Utils {
  internal class GeoidReader {
    /// <summary>
    /// Streams shorter than this many bytes return null before any byte is read.
    /// </summary>
    private const long GRID_HEADER_LEN = 146;
    private const int GRID_ID_LEN = 14;
    private const string GgfID = "TNL GRID FILE";
    private const int GRID_NAME_LEN = 32;
    public Extents GetExtents(Stream geoidFileStream) {
      if (geoidFileStream.Length < GRID_HEADER_LEN) {
        return null;
      }
      try {
        using (BinaryReader reader = new BinaryReader(geoidFileStream)) {
          UInt16 sizeOfGgfType = reader.ReadUInt16();
          byte[] idBytes = reader.ReadBytes(GRID_ID_LEN);
          string id = System.Text.Encoding.ASCII.GetString(idBytes, 0, GRID_ID_LEN);
          // The ID is cut at its first NUL; if the 14 bytes hold none, IndexOf returns -1,
          // Substring throws, and the catch returns null.
          id = id.Substring(0, id.IndexOf('\0'));
          if (id != GgfID) {
            return null;
          }
          byte[] nameBytes = reader.ReadBytes(GRID_NAME_LEN);
          string name = System.Text.Encoding.ASCII.GetString(nameBytes, 0, GRID_NAME_LEN);
          Extents extents = new Extents();
          // Latitudes fold into plus or minus 90 and longitudes into plus or minus 180; the fields
          // read after the extents only advance the reader and are not returned.
          extents.MinLat = Normalize(reader.ReadDouble(), 90.0);
          extents.MaxLat = Normalize(reader.ReadDouble(), 90.0);
          extents.MinLon = Normalize(reader.ReadDouble(), 180.0);
          extents.MaxLon = Normalize(reader.ReadDouble(), 180.0);
          double latOrgin = reader.ReadDouble();
          double lonOrgin = reader.ReadDouble();
          int latCount = reader.ReadInt32();
          int lonCount = reader.ReadInt32();
          double latUnits = reader.ReadDouble();
          double lonUnits = reader.ReadDouble();
          double heightOffset = reader.ReadDouble();
          double zSpacing = reader.ReadDouble();
          Int16 zLowEncode = reader.ReadInt16();
          byte edit = reader.ReadByte();
          byte gridType = reader.ReadByte();
          byte encodeType = reader.ReadByte();
          return extents;
        }
      }
      catch {
      }
      return null;
    }

    private double Normalize(double angle, double limit) {
      // Whole turns of 360 are subtracted or added until the angle lies within the limit taken as
      // positive; for example 200 with limit 180 becomes -160, and NaN passes through unchanged.
      while (angle > Math.Abs(limit)) {
        angle -= 360.0;
      }
      while (angle < -Math.Abs(limit)) {
        angle += 360.0;
      }
      return angle;
    }

    public string GetInternalName(Stream geoidFileStream) {
      if (geoidFileStream.Length < GRID_HEADER_LEN) {
        return null;
      }
      try {
        using (BinaryReader reader = new BinaryReader(geoidFileStream)) {
          UInt16 sizeOfGgfType = reader.ReadUInt16();
          byte[] idBytes = reader.ReadBytes(GRID_ID_LEN);
          string id = System.Text.Encoding.ASCII.GetString(idBytes, 0, GRID_ID_LEN);
          id = id.Substring(0, id.IndexOf('\0'));
          if (id != GgfID) {
            return null;
          }
          byte[] nameBytes = reader.ReadBytes(GRID_NAME_LEN);
          // All 32 bytes are decoded, so the returned name is always 32 characters long, including
          // any NUL padding.
          string name = System.Text.Encoding.ASCII.GetString(nameBytes, 0, GRID_NAME_LEN);
          return name;
        }
      }
      catch {
      }
      return null;
    }
  }
}

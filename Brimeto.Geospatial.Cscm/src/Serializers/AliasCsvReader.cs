/*
 * Turns a CSV stream into ComponentAlias records in two calls that must come in order.
 * GetComponentType consumes the header line and stores the authority and both component types in
 * fields. GetAliases then reads the remaining lines and stamps those stored values on each record.
 * The reader owns the StreamReader and closes it, and with it the given stream, on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Brimeto.Geospatial.Cscm.StorageModel;

namespace Brimeto.Geospatial.Cscm.Serializers {
  /// <summary>
  /// Reads and deserializes Brimeto Aliases CSV format.
  /// The first line describes foreign Alias Authority and Brimeto/Alias Data types in this format: &lt;Authority&gt; [,&lt;Brimeto Object Type&gt; [,&lt;Alias Object Type&gt;]]. 
  /// For example: EPSG,Datum,DatumIso
  /// Others lines describe mapping from Brimeto ComponentID to Alias Name and ComponentID in this format: &lt;Brimeto ID&gt;,&lt;Alias Name&gt;,&lt;Alias ID&gt;
  /// For example:
  ///   GM3227,WGS 84,4326
  ///   GE295,NAD83 (2011),Brimeto
  /// </summary>
  internal class AliasCsvReader : IDisposable {
    private StreamReader _streamReader;
    private Authority _aliasAuthority;
    private ComponentType _brimetoType;
    private ComponentType _aliasType;

    /// <summary>
    /// Initialize new instance of the class.
    /// </summary>
    /// <param name="csvStream">A stream to read from</param>
    internal AliasCsvReader(Stream csvStream) {
      _streamReader = new StreamReader(csvStream);
    }

    /// <summary>
    /// Reads and parses Brimeto ComponentType from the input stream.
    /// </summary>
    internal ComponentType GetComponentType() {
      // The header must hold exactly three comma-separated enum names, each matched
      // case-sensitively after trimming; on an empty stream ReadLine returns null and the Trim
      // call throws.
      string[] words = _streamReader.ReadLine().Trim().Split(",".ToCharArray());
      if (words.Length != 3
        || !Enum.TryParse(words[0].Trim(), out Authority aliasAuthority)
        || !Enum.TryParse(words[1].Trim(), out ComponentType brimetoType)
        || !Enum.TryParse(words[2].Trim(), out ComponentType aliasType)) {
        throw new Exception("Invalid header");
      }

      this._aliasAuthority = aliasAuthority;
      this._brimetoType = brimetoType;
      this._aliasType = aliasType;
      return _brimetoType;
    }

    internal List<ComponentAlias> GetAliases(List<string> brimetoIds) {
      var result = new List<ComponentAlias> {};
      // The caller's list is sorted in place so BinarySearch can test each ID; both calls use the
      // same default string comparer.
      brimetoIds.Sort();
      int lineNumber = 2;

      try {
        string line = _streamReader.ReadLine();
        // Reading stops at the end of the stream or at the first blank line; anything after a
        // blank line is ignored.
        while (line != null && !string.IsNullOrEmpty(line.Trim())) {
          var words = line.Trim().Split(",".ToCharArray());
          // A line fails if it does not split into exactly three fields, so a name containing a
          // comma fails, or if its first field is not in brimetoIds.
          if (words.Length != 3 || brimetoIds.BinarySearch(words[0].Trim()) < 0) {
            throw new Exception("Invalid line " + lineNumber);
          }

          // For example, with header EPSG,Datum,DatumIso the line GM3227,WGS 84,4326 yields
          // ComponentID GM3227, ComponentType Datum, AliasAuthority EPSG, AliasType DatumIso,
          // AliasName WGS 84 and AliasID 4326.
          result.Add(new ComponentAlias() {
            ComponentID = words[0].Trim(),
            ComponentType = this._brimetoType.ToString(),
            AliasAuthority = this._aliasAuthority.ToString(),
            AliasType = this._aliasType.ToString(),
            AliasName = words[1].Trim(),
            AliasID = words[2].Trim()
          });

          line = _streamReader.ReadLine();
          ++lineNumber;
        }

        return result;
      }
      catch (Exception exp) {
        throw new Exception(string.Format("Line {0} error: {1}", lineNumber, exp.Message));
      }
    }

    public void Dispose() {
      if (_streamReader != null) {
        // Nulling the field makes a second Dispose do nothing.
        _streamReader.Close();
        _streamReader = null;
      }
    }
  }
}

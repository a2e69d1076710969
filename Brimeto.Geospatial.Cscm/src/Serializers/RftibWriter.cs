/*
 * Builds an RFTIB binary blob describing the time-dependent link between two dynamic datums. The
 * constructor copies displacement models, time-dependent transformations and dynamic datums from
 * the component service into lookup tables. GetRFTIB picks a displacement model, asks
 * FindTransformationChain for up to three transformations joining the datums, and reads the
 * model's file. WriteRFTIB then writes a header, each transformation, a displacement block and,
 * for tectonic models, per-plate rotations read from XML, and returns the bytes as sbyte.
 */
using System;
using System.IO;
using System.Xml;
using Brimeto.Geospatial.Cscm.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Brimeto.Geospatial.Cscm.Serializers
{
	class RftibWriter
	{
		private string _geoDataFolder;
		private IEnumerable<DatumTransformation> _tdTransformations;
		private Dictionary<string, DisplacementModel> _displacementModels;
		/// <summary>
		/// These lookups hold only dynamic datums, so looking up a non-dynamic datum's name or ID
		/// throws KeyNotFoundException.
		/// </summary>
		private Dictionary<string, string> _datumName2IdDict;
		private Dictionary<string, string> _datumId2NameDict;
		/// <summary>
		/// Null when a datum has no reference epoch; FindTransformationChain counts null as 0 when
		/// ranking candidate paths.
		/// </summary>
		private Dictionary<string, double?> _datumName2RefEpoch;

		const byte _nullByte = 0;
		const double _sfMultiplier = 1e-9;
		/// <summary>
		/// 1e-9 radian times 180/π times 3600 gives arcseconds, so an input of 1000 is written as
		/// about 0.2063.
		/// </summary>
		const double _rtMultiplier = 1e-9 * 180 / Math.PI * 3600;
		const double _rdMultiplier = 1e-6;

		/// <summary>
		/// ToDictionary throws on a duplicate component ID, datum name or datum ID, so construction
		/// fails if the service returns any.
		/// </summary>
		internal RftibWriter(IComponentService componentService, string geoDataFolder)
		{
			_geoDataFolder = geoDataFolder;
			_displacementModels = componentService.ListComponents<DisplacementModel>().ToDictionary(dm => dm.ComponentID, dm => dm);
			_tdTransformations = componentService.ListComponents<DatumTransformation>().Where(dt => dt.TransformationType == TransformationType.TimeDependent);
			var datums = componentService.ListComponents<Datum>().Where(d => d.IsDynamic);
			_datumName2IdDict = datums.ToDictionary(d => d.Name, d => d.ComponentID);
			_datumName2RefEpoch = datums.ToDictionary(d => d.Name, d => d.ReferenceEpoch);
			_datumId2NameDict = _datumName2IdDict.ToDictionary(d => d.Value, d => d.Key);
		}

		/// <summary>
		/// Returns null when no chain of time-dependent transformations joins the datums, and
		/// throws if the chosen model's file is not in the geodata folder.
		/// </summary>
		internal sbyte[] GetRFTIB(Datum from, Datum to)
		{
			// Only the first displacement model listed for each datum is used; an ID missing from
			// _displacementModels throws.
			DisplacementModel dmFrom = (from.DisplacementModelIDs != null && from.DisplacementModelIDs.Count > 0) ?
				_displacementModels[from.DisplacementModelIDs[0]] : null;
			DisplacementModel dmTo = (to.DisplacementModelIDs != null && to.DisplacementModelIDs.Count > 0) ?
				_displacementModels[to.DisplacementModelIDs[0]] : null;
			// The target's model is used when it has one, and the source's model otherwise.
			// Because the From test runs first, a model object shared by both datums is recorded
			// as From.
			DisplacementModel displacement = (dmTo == null) ? dmFrom : dmTo;
			DisplacementModelPosition dmPosition =
				displacement == dmFrom ? DisplacementModelPosition.From :
				(displacement == dmTo ? DisplacementModelPosition.To : DisplacementModelPosition.None);

			var transformationChain = FindTransformationChain(from.Name, to.Name);
			// When the target has a realization name that differs from its own name, the chain may
			// end at that realization instead.
			if(transformationChain == null && !String.IsNullOrEmpty(to.realization) && to.Name != to.realization)
			{
				transformationChain = FindTransformationChain(from.Name, to.realization);
			}
			if (transformationChain == null)
				return null;

			string displacementDocText = string.Empty;
			if (displacement != null && !string.IsNullOrEmpty(displacement.FileName))
			{
				var dmFileName = Path.Combine(_geoDataFolder, displacement.FileName);
				if (File.Exists(dmFileName))
				{
					displacementDocText = File.ReadAllText(dmFileName);
				}
				else
				{
					throw new Exception(string.Format("Cannot read displacement model file {0}", displacement.FileName));
				}
			}
			return WriteRFTIB(from, to, transformationChain, displacement, dmPosition, displacementDocText);
		}

		/// <returns>list of transformations</returns>
		List<DatumTransformation> FindTransformationChain(string fromDatumName, string toDatumName)
		{
			//Find ALL possible transformation paths from source to target datums
			var linkedDatums = new Dictionary<string, List<string>>();
			// Builds an undirected adjacency list in which each transformation links its two
			// datums both ways, skipping duplicate links.
			foreach (var td in _tdTransformations)
			{
				var sourceName = _datumId2NameDict[td.FromDatumID];
				var targetName = _datumId2NameDict[td.ToDatumID];
				if (!linkedDatums.ContainsKey(sourceName))
				{
					linkedDatums.Add(sourceName, new List<string>());
				}
				if (!linkedDatums.ContainsKey(targetName))
				{
					linkedDatums.Add(targetName, new List<string>());
				}
				if (!linkedDatums[sourceName].Contains(targetName))
				{
					linkedDatums[sourceName].Add(targetName);
				}

				if (!linkedDatums[targetName].Contains(sourceName))
				{
					linkedDatums[targetName].Add(sourceName);
				}
			}

			if (!linkedDatums.ContainsKey(fromDatumName) || !linkedDatums.ContainsKey(toDatumName))
			{
				// A datum with no time-dependent transformation is on no path.
				return null;
			}
			// The search starts at the datum with fewer neighbours, and at the target on a tie.
			// Paths leave out the start datum, so each path begins with one of its neighbours.
			string startDatum = linkedDatums[fromDatumName].Count < linkedDatums[toDatumName].Count ? fromDatumName : toDatumName;
			string endDatum = startDatum == fromDatumName ? toDatumName : fromDatumName;
			Trace.WriteLine(string.Format("find transformations from from {0} to {1}", startDatum, endDatum));
			var allPaths = new List<List<string>>();
			foreach (var datum in linkedDatums[startDatum])
			{
				allPaths.Add(new List<string> { datum });
			}

			int pathLength = 1;
			const int max_path_length = 3;
			// Each pass appends the first neighbour of a path's last datum to that path and forks
			// a copy for every other neighbour, so paths may step back to datums already visited.
			// pathLength starts at 1 and the break fires on the third check, so paths end up with
			// at most three datums.
			while (allPaths.Count(path => path.Last() == endDatum) == 0)
			{
				if (pathLength++ == max_path_length)
				{
					//break if path length reached limit, so no accepatable transformation path found
					break;
				}

				var newPaths = new List<List<string>>();
				foreach (var path in allPaths)
				{
					var datums = linkedDatums[path.Last()];
					foreach (var datum in datums.Skip(1))
					{
						var newPath = new List<string>(path) { datum };
						newPaths.Add(newPath);
					}
					path.Add(datums[0]);
				}

				allPaths.AddRange(newPaths);
			}

			var paths = allPaths.Where(path => path.Last() == endDatum);
			if (paths.Count() == 0)
			{
				Trace.WriteLine("============================");
				Trace.WriteLine("Not found");
				return null;
			}
			Trace.WriteLine("============================");
			Trace.WriteLine("Candidate paths:");
			foreach (var path in paths)
			{
				Trace.WriteLine(string.Join(", ", path.ToArray()));
			}

			// With several candidates, paths are ranked by the reference epoch of their first hop
			// from the start, counting null as 0, and those at the maximum are kept. If none
			// qualify, for example when every epoch is null, all candidates are kept. The first
			// kept path is then taken.
			var path_list = paths.FirstOrDefault();
			if (paths.Count() > 1)
			{
				double maxRefEpoch = paths.Select(path => _datumName2RefEpoch[path[0]].HasValue ? _datumName2RefEpoch[path[0]].Value : 0.0).Max();
				var selectedPaths = paths.Where(path => _datumName2RefEpoch[path[0]].HasValue && (_datumName2RefEpoch[path[0]].Value == maxRefEpoch));
				if (selectedPaths.Count() == 0)
				{
					selectedPaths = paths;
				}
				path_list = selectedPaths.FirstOrDefault();
			}
			// Prepending the start completes the path, and it is reversed when the search began at
			// the target. Example: links A-B then B-C, from A to C: the tie starts at C, [B]
			// becomes [B,A] plus [B,C], so [C,B,A] is reversed to [A,B,C].
			path_list.Insert(0, startDatum);
			if(startDatum != fromDatumName)
			{
				path_list.Reverse();
			}

			Trace.WriteLine("============================");
			Trace.WriteLine("Selected:");
			Trace.WriteLine(string.Join(", ", path_list.ToArray()));

			var tdlist = new List<DatumTransformation>();
			// Maps each consecutive pair of datums to a transformation, preferring one stored in
			// that direction and otherwise taking the reverse one. WriteTransformation records
			// each transformation's own from and to names.
			for (int i = 0; i < path_list.Count - 1; i++)
			{
				var td = _tdTransformations.FirstOrDefault(t => t.FromDatumID == _datumName2IdDict[path_list[i]] && t.ToDatumID == _datumName2IdDict[path_list[i + 1]]);
				if (td == null)
				{
					td = _tdTransformations.FirstOrDefault(t => t.FromDatumID == _datumName2IdDict[path_list[i + 1]] && t.ToDatumID == _datumName2IdDict[path_list[i]]);
				}

				if (td == null)
				{
					throw new Exception("somethig is wrong");
				}
				tdlist.Add(td);
			}
			Trace.WriteLine("============================");
			Trace.WriteLine(string.Join(", ", tdlist.Select(dt => dt.Name).ToArray()));
			Trace.WriteLine("============================");
			return tdlist;
		}

		/// <summary>
		/// The fields follow a fixed order: the 8-byte signature, version 1.0 as a double, the
		/// source and target names, six zero uint placeholders, both reference epochs (null written
		/// as 0), then the transformation count and records, then the displacement block.
		/// </summary>
		internal sbyte[] WriteRFTIB(Datum from, Datum to, List<DatumTransformation> transformationChain, DisplacementModel displacement, DisplacementModelPosition dmPosition, string dmXml)
		{
			try
			{
				using (var ms = new MemoryStream())
				{
					using (var bw = new BinaryWriter(ms))
					{
						// Write ASCII in little endian.
						bw.Write(Encoding.ASCII.GetBytes("TNL RFIB"));
						bw.Write(1.0); // Version number

						WriteString(bw, from.Name);
						WriteString(bw, to.Name);
						bw.Write(0U); // start epoch
						bw.Write(0U); // end epoch
						bw.Write(0U); // rmse
						bw.Write(0U); // zone
						bw.Write(0U); // sub-zone
						bw.Write(0U); // flags
						bw.Write(from.ReferenceEpoch.GetValueOrDefault());
						bw.Write(to.ReferenceEpoch.GetValueOrDefault());

						bw.Write((uint)transformationChain.Count);
						foreach (var transformation in transformationChain)
						{
							WriteTransformation(bw, transformation, _datumId2NameDict);
						}

						// Without a model, a block with the same layout is written: empty name,
						// type Unknown, zero epochs and extents, and a zero position byte.
						if (displacement == null)
						{
							WriteString(bw, null);
							bw.Write(0U); // flags
							bw.Write((byte)DisplacementType.Unknown); // type
							bw.Write(0.0); // min epoch
							bw.Write(0.0); // max epoch
							bw.Write(0.0); // min lat
							bw.Write(0.0); // max lat
							bw.Write(0.0); // min lon
							bw.Write(0.0); // max lon
							bw.Write(_nullByte);
						}
						else
						{
							WriteString(bw, displacement.Name);
							bw.Write(0U); // flags
							bw.Write((byte)displacement.DisplacementType);
							bw.Write(displacement.MinEpoch.GetValueOrDefault());
							bw.Write(displacement.MaxEpoch.GetValueOrDefault());
							bw.Write(displacement.Extents?.MinLat ?? 0.0);
							bw.Write(displacement.Extents?.MaxLat ?? 0.0);
							bw.Write(displacement.Extents?.MinLon ?? 0.0);
							bw.Write(displacement.Extents?.MaxLon ?? 0.0);
							// The position byte records which datum owns the model. A tectonic
							// model is followed by its plate list, so dmXml must then hold the
							// model file's text.
							bw.Write((byte)dmPosition);

							if (displacement.DisplacementType == DisplacementType.Tectonic)
							{
								Trace.Assert(!string.IsNullOrEmpty(dmXml));
								WriteTectonicModels(bw, displacement, dmXml);
							}
						}
					}
					// Runs after the BinaryWriter is disposed, so every written byte has been
					// flushed; MemoryStream.ToArray still works on a closed stream.
					return ms.ToSByteArray();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Null or empty text writes a single zero byte, and non-ASCII characters become '?'.
		/// </summary>
		private static void WriteString(BinaryWriter bw, string txt)
		{
			if (!string.IsNullOrEmpty(txt))
			{
				bw.Write(Encoding.ASCII.GetBytes(txt));
			}
			bw.Write(_nullByte);
		}

		/// <summary>
		/// Writes the from and to names, flags and the reference epoch (0 when absent or empty),
		/// then seven parameters, their seven rates and a velocity byte. Every other key must be
		/// present and parse as an invariant-culture double. Rotations go through _rtMultiplier and
		/// scales through _sfMultiplier, so a Scale of 2.5 is written as 2.5e-9.
		/// </summary>
		private static void WriteTransformation(BinaryWriter bw, DatumTransformation transformation, Dictionary<string, string> datumID2NameDict)
		{
			Trace.Assert(transformation.TransformationType == TransformationType.TimeDependent, "Only Time-dependent transformations can be stored to RFTIB");

			WriteString(bw, datumID2NameDict[transformation.FromDatumID]);
			WriteString(bw, datumID2NameDict[transformation.ToDatumID]);
			bw.Write(0U); // flags
			bw.Write(transformation.Parameters.ContainsKey("ReferenceEpoch") && !string.IsNullOrEmpty(transformation.Parameters["ReferenceEpoch"]) ? double.Parse(transformation.Parameters["ReferenceEpoch"], CultureInfo.InvariantCulture) : 0D);
			bw.Write(double.Parse(transformation.Parameters["TranslationX"], CultureInfo.InvariantCulture));
			bw.Write(double.Parse(transformation.Parameters["TranslationY"], CultureInfo.InvariantCulture));
			bw.Write(double.Parse(transformation.Parameters["TranslationZ"], CultureInfo.InvariantCulture));
			bw.Write(_rtMultiplier * double.Parse(transformation.Parameters["RotationX"], CultureInfo.InvariantCulture));
			bw.Write(_rtMultiplier * double.Parse(transformation.Parameters["RotationY"], CultureInfo.InvariantCulture));
			bw.Write(_rtMultiplier * double.Parse(transformation.Parameters["RotationZ"], CultureInfo.InvariantCulture));
			bw.Write(_sfMultiplier * double.Parse(transformation.Parameters["Scale"], CultureInfo.InvariantCulture));
			bw.Write(double.Parse(transformation.Parameters["DerivativeTranslationX"], CultureInfo.InvariantCulture));
			bw.Write(double.Parse(transformation.Parameters["DerivativeTranslationY"], CultureInfo.InvariantCulture));
			bw.Write(double.Parse(transformation.Parameters["DerivativeTranslationZ"], CultureInfo.InvariantCulture));
			bw.Write(_rtMultiplier * double.Parse(transformation.Parameters["DerivativeRotationX"], CultureInfo.InvariantCulture));
			bw.Write(_rtMultiplier * double.Parse(transformation.Parameters["DerivativeRotationY"], CultureInfo.InvariantCulture));
			bw.Write(_rtMultiplier * double.Parse(transformation.Parameters["DerivativeRotationZ"], CultureInfo.InvariantCulture));
			bw.Write(_sfMultiplier * double.Parse(transformation.Parameters["DerivativeScale"], CultureInfo.InvariantCulture));

			// Any casing of "true" gives 1, and any other text gives 0.
			bw.Write((byte)(transformation.Parameters["VelocityIncluded"].ToUpper() == "TRUE" ? 1 : 0));
		}

		/// <summary>
		/// Per plate, writes the name, abbreviation, unsigned system ID, three zero doubles, then
		/// three rotations scaled by 1e-6, writing 0 for a missing rotation element.
		/// </summary>
		private static void WriteTectonicModels(BinaryWriter bw, DisplacementModel displacement, string dmXml)
		{
			var doc = new XmlDocument();

			var nameTable = new NameTable(); // This is a table of common element names
			// Predeclaring the xi prefix lets elements using that prefix parse even when the file
			// itself does not declare the namespace.
			var nsManager = new XmlNamespaceManager(nameTable);
			nsManager.AddNamespace("xi", "http://www.w3.org/2001/XInclude");
			var context = new XmlParserContext(null, nsManager, "", XmlSpace.Default);

			var settings = new XmlReaderSettings() {NameTable = nameTable};
			var reader = XmlReader.Create(new StringReader(dmXml), settings, context);
			doc.Load(reader);

			// The root must contain TectonicModel with a Plates child. Each child node of Plates
			// is written as one plate, and their count is written first.
			var plateModelNodeList = doc.DocumentElement.SelectSingleNode("TectonicModel").SelectSingleNode("Plates");

			WriteString(bw, displacement.Name);
			bw.Write(0U); // flags
			uint nodeCount = (uint)plateModelNodeList.ChildNodes.Count;
			bw.Write(nodeCount);
			foreach (XmlNode node in plateModelNodeList.ChildNodes)
			{
				WriteString(bw, node.SelectSingleNode("Name").InnerText);
				WriteString(bw, node.SelectSingleNode("Abbreviation").InnerText);
				bw.Write(UInt32.Parse(node.SelectSingleNode("SystemID").InnerText));
				var cartesianRotationsNode = node.SelectSingleNode("CartesianRotations");
				bw.Write(0.0);
				bw.Write(0.0);
				bw.Write(0.0);
				double rotX = 0.0;
				double rotY = 0.0;
				double rotZ = 0.0;
				if (cartesianRotationsNode != null)
				{
					var rotXNode = cartesianRotationsNode.SelectSingleNode("RotationX");
					if (rotXNode != null)
					{
						rotX = _rdMultiplier * double.Parse(rotXNode.InnerText, CultureInfo.InvariantCulture);
					}

					var rotYNode = cartesianRotationsNode.SelectSingleNode("RotationY");
					if (rotYNode != null)
					{
						rotY = _rdMultiplier * double.Parse(rotYNode.InnerText, CultureInfo.InvariantCulture);
					}

					var rotZNode = cartesianRotationsNode.SelectSingleNode("RotationZ");
					if (rotZNode != null)
					{
						rotZ = _rdMultiplier * double.Parse(rotZNode.InnerText, CultureInfo.InvariantCulture);
					}
				}
				bw.Write(rotX);
				bw.Write(rotY);
				bw.Write(rotZ);
			}
		}
	}
}

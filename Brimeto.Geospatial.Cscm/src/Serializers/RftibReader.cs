/*
 * Dumps an RFTIB blob through Log.Write: it reads the fields that RftibWriter writes, in the
 * writer's order (header, datums and epochs, the chain of time-dependent transformations, the
 * displacement model and, for a tectonic one, its plates). A blob that ends early, or that is not
 * an RFTIB, is reported in the log rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Serializers
{
	internal static class RftibReader
	{
		internal static void DumpRFTIB(byte[] rftib)
		{
			try
			{
				using (var br = new BinaryReader(new MemoryStream(rftib)))
				{
					string header = Encoding.ASCII.GetString(br.ReadBytes(8));
					if (header != "TNL RFIB")
						throw new Exception("Invalid RFTIB header");
					Log.Write("RFTIB version {0}", br.ReadDouble());
					Log.Write("datums: {0} to {1}", ReadString(br), ReadString(br));
					Log.Write("epochs: {0}, {1}, rmse: {2}, zone: {3}, {4}, flags: {5}", br.ReadUInt32(), br.ReadUInt32(), br.ReadUInt32(),
						br.ReadUInt32(), br.ReadUInt32(), br.ReadUInt32());
					Log.Write("reference epochs: {0}, {1}", br.ReadDouble(), br.ReadDouble());

					uint count = br.ReadUInt32();
					Log.Write("transformations: {0}", count);
					for (uint i = 0; i < count; i++)
					{
						Log.Write("transformation: {0} to {1}, flags: {2}, reference epoch: {3}", ReadString(br), ReadString(br), br.ReadUInt32(), br.ReadDouble());
						Log.Write("  parameters: {0}", ReadDoubles(br, 7));
						Log.Write("  rates: {0}", ReadDoubles(br, 7));
						Log.Write("  velocity included: {0}", br.ReadByte());
					}

					Log.Write("displacement model: {0}, flags: {1}", ReadString(br), br.ReadUInt32());
					var type = (DisplacementType)br.ReadByte();
					Log.Write("  type: {0}, epochs: {1}", type, ReadDoubles(br, 2));
					Log.Write("  extents: {0}", ReadDoubles(br, 4));
					Log.Write("  position: {0}", (DisplacementModelPosition)br.ReadByte());
					if (type == DisplacementType.Tectonic)
					{
						Log.Write("tectonic model: {0}, flags: {1}", ReadString(br), br.ReadUInt32());
						uint plates = br.ReadUInt32();
						Log.Write("plates: {0}", plates);
						for (uint i = 0; i < plates; i++)
							Log.Write("plate: {0} ({1}), id {2}, rotations: {3}", ReadString(br), ReadString(br), br.ReadUInt32(), ReadDoubles(br, 6));
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write("RFTIB not read: {0}", ex is EndOfStreamException ? "the blob ends early" : ex.Message);
			}
		}

		/// <summary>
		/// Reads up to a zero byte, which is consumed; the end of the blob before it throws.
		/// </summary>
		private static string ReadString(BinaryReader br)
		{
			var bytes = new List<byte>();
			byte b;
			while ((b = br.ReadByte()) != 0)
				bytes.Add(b);
			return Encoding.ASCII.GetString(bytes.ToArray());
		}

		private static string ReadDoubles(BinaryReader br, int count)
		{
			var values = new string[count];
			for (int i = 0; i < count; i++)
				values[i] = br.ReadDouble().ToString("R", System.Globalization.CultureInfo.InvariantCulture);
			return string.Join(", ", values);
		}
	}
}

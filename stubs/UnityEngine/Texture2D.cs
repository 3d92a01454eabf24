// Stand-in for the Unity engine: a texture; nothing is drawn, so read pixels are blank and encode to a blank image.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_width = width;
			m_height = height;
		}

		/// <summary>
		/// This copies nothing, whereas Unity copies this rectangle from the active render target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		/// <summary>
		/// textureFormat is ignored, so this always writes a blank 8-bit RGB image with no alpha,
		/// and a width or height of 0 becomes 1. Unity encodes the real pixels.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			int w = m_width > 0 ? m_width : 1;
			int h = m_height > 0 ? m_height : 1;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + w * 3];
				for (int y = 0; y < h; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, w);
			WriteInt(header, 4, h);
			header[8] = 8;
			header[9] = 2;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// No JPEG encoder here: the blank image comes as PNG.
		public byte[] EncodeToJPG(int quality)
		{
			return EncodeToPNG();
		}

		static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[12 + data.Length];
			WriteInt(chunk, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			WriteInt(chunk, 8 + data.Length, (int)~crc);
			s.Write(chunk, 0, chunk.Length);
		}
	}
}

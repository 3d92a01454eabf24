/*
 * One night's frame timing as protobuf: how many frames ran and their average time in
 * milliseconds.
 */
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class PerfDataProto
	{
		[ProtoMember(1)]
		public int night;
		[ProtoMember(2)]
		public int frameCount;
		[ProtoMember(3)]
		public double avgDeltaTimeMS;

		/// <summary>
		/// All fields are value types, so the copy is complete.
		/// </summary>
		public PerfDataProto Copy()
		{
			PerfDataProto copy = new PerfDataProto();
			copy.night = night;
			copy.frameCount = frameCount;
			copy.avgDeltaTimeMS = avgDeltaTimeMS;
			return copy;
		}
	}
}

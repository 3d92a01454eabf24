using System;
using System.IO;
using ProtoBuf.Meta;

// the serializer that ProtoIO uses (in the game protobuf-net's precompiled TypeModel); hands on to protobuf-net's runtime model
public class ProtoSerializer
{
	public void Serialize(Stream dest, object value)
	{
		RuntimeTypeModel.Default.Serialize(dest, value);
	}

	public object Deserialize(Stream source, object value, Type type)
	{
		// With a null value, protobuf-net creates a new instance of type.
		return RuntimeTypeModel.Default.Deserialize(source, value, type);
	}
}

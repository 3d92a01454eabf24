/*
 * Wraps BinaryFormatter to turn objects into bytes or files and back again. File reads and writes
 * attach VersionDeserializationBinder, which resolves named types against the currently executing
 * assembly instead of the assembly name recorded in the data. The byte-array path uses the
 * formatter's default binding. A missing file or a failed deserialization is returned as null
 * rather than thrown.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using ProtoClasses;
using System.Reflection;

public class EasySerializer
{	
	public static byte[] SerializeObjectToByteArray (object serializableObject)
	{
		byte[] result;	
		BinaryFormatter serializer = new BinaryFormatter();
		
		using (MemoryStream memoryStream = new MemoryStream())
		{
			serializer.Serialize(memoryStream, serializableObject);
			result = memoryStream.ToArray();
		}
		
		return result;
	}

	public static void SerializeObjectToFile (object serializableObject, string dirPath, string fileName)
	{		
		// Plain concatenation with no separator added, so dirPath must end with one, or be empty
		// to use a relative fileName.
		string path = dirPath + fileName;
		Stream stream = null;	
		
		// Creates a missing directory first, because File.Open does not create directories.
		if (dirPath != string.Empty)
		{
			DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
			if (!dirInfo.Exists)
			{
				Directory.CreateDirectory(dirPath);
			}
		}

		// FileMode.Create replaces any existing file of the same name.
		using (stream = File.Open(path, FileMode.Create))
		{
			BinaryFormatter serializer = new BinaryFormatter();
			serializer.Binder = new VersionDeserializationBinder();
			serializer.Serialize(stream, serializableObject);
		}
	}
	
	public static object DeserializeObjectFromFile (string dirPath, string fileName)
	{
		string path = dirPath + fileName;
		if (!File.Exists(path))
		{
			return null;
		}

		Stream stream = null;
		// Covers a file removed between the Exists check and the open. Other open errors propagate
		// to the caller.
		try
		{
			stream = File.Open(path, FileMode.Open);
		}
		catch (FileNotFoundException)
		{
			return null;
		}

		BinaryFormatter serializer = new BinaryFormatter();
		serializer.Binder = new VersionDeserializationBinder();
		object serializedObject = null;
		// A failed read is logged and reported as null, and the stream is still closed below.
		try
		{
			serializedObject = serializer.Deserialize(stream);
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.Log(ex.ToString());
		}

		stream.Close();
		return serializedObject;
	}
}

public sealed class VersionDeserializationBinder : SerializationBinder 
{
	public override System.Type BindToType(string assemblyName, string typeName)
	{
		if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
		{
			System.Type typeToDeserialize = null;
			// Discards the assembly name stored in the data and uses the executing assembly's full
			// name in its place.
			assemblyName = Assembly.GetExecutingAssembly().FullName;
			typeToDeserialize = System.Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			return typeToDeserialize;
		}
		return null;
	}
}

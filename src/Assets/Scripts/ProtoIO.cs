/*
 * Reads and writes protobuf data through one shared ProtoSerializer: from Unity Resources text
 * assets, from files, and into byte arrays. A file load returns the type's default when the file
 * is missing. On PC, a file that protobuf cannot parse is read again with EasySerializer as the
 * older game-settings, save-game or player-progress class and converted with its ConvertToProto.
 */
using UnityEngine;
using System.IO;
using System.Runtime.CompilerServices;
using ProtoBuf;

public static class ProtoIO
{
	static ProtoSerializer m_serializer = new ProtoSerializer();

	/// <summary>
	/// A missing asset returns default(T) instead of throwing.
	/// </summary>
	public static T LoadObjectFromResources<T>(string resourcesPath)
	{
		TextAsset objectAsset = UnityEngine.Resources.Load(resourcesPath, typeof(TextAsset)) as TextAsset;
		
		if(objectAsset == null)
		{
			return default(T);
		}
		
		T loadedObject = default(T);
		
		using(MemoryStream serializeStream = new MemoryStream(objectAsset.bytes))
		{
			loadedObject = (T)m_serializer.Deserialize(serializeStream, null, typeof(T));
		}

		return loadedObject;
	}

	public static T LoadObjectFromFile<T>(string dirPath, string fileName)
	{
		// Plain concatenation, so callers pass fileName with its leading separator.
		string path = dirPath + fileName;

		if (!File.Exists(path))
		{
			return default(T);
		}
		
		bool retry = false;
		T loadedObject = default(T);

		using (FileStream inFile = new FileStream(path, FileMode.Open))
		{
			try
			{
				loadedObject = (T)m_serializer.Deserialize(inFile, null, typeof(T));
			}
			catch(ProtoBuf.ProtoException)
			{
				// On other platforms the exception is swallowed and default(T) is returned.
				if(GameSystem.GetPlatformType() == PlatformType.pc)
				{
					retry = true;
				}
			}
		}

		// The retry runs after the using block, so the file stream is already closed when
		// EasySerializer opens the same path.
		if(retry)
		{
			if(typeof(T) == typeof(ProtoClasses.GameSettingsProto))
			{
				GameSettings gameSettings = EasySerializer.DeserializeObjectFromFile(dirPath, fileName) as GameSettings;
				// If the older read yields nothing, ?. gives null and the cast returns null.
				loadedObject = (T)(object)gameSettings?.ConvertToProto();
			}
			else if(typeof(T) == typeof(ProtoClasses.LeaderboardCacheProto))
			{
				//No retry for this class at this time.
				return default(T);
			}
			else if(typeof(T) == typeof(ProtoClasses.SaveGameProto))
			{
				SaveGame saveGame = EasySerializer.DeserializeObjectFromFile(dirPath, fileName) as SaveGame;
				loadedObject = (T)(object)saveGame?.ConvertToProto();
			}
			else if(typeof(T) == typeof(ProtoClasses.PlayerProgressProto))
			{
				PlayerProgress playerData = EasySerializer.DeserializeObjectFromFile(dirPath, fileName) as PlayerProgress;
				loadedObject = (T)(object)playerData?.ConvertToProto();
			}
			else
			{
				return default(T);
			}

		}

		return loadedObject;
	}

	public static void SaveObjectToFile(object dataToSave, string dirPath, string fileName)
	{
		if (!Directory.Exists(dirPath))
		{
			Directory.CreateDirectory(dirPath);
		}
		
		// FileMode.Create truncates an existing file, so each save replaces the previous contents.
		using (FileStream outFile = new FileStream(dirPath + fileName, FileMode.Create))
		{
			m_serializer.Serialize(outFile, dataToSave);
		}
	}

	public static byte[] SerializeObjectToByteArray(object serializableObject)
	{
		byte[] serializedBytes;

		using(MemoryStream serializeStream = new MemoryStream())
		{
			m_serializer.Serialize(serializeStream, serializableObject);
			serializedBytes = serializeStream.ToArray();
		}

		return serializedBytes;
	}
}

/*
 * Holds the settings in their legacy serialized form, and ConvertToProto copies each field
 * unchanged into a new GameSettingsProto so an old settings file carries over into the protobuf
 * format.
 */
using System;

// the settings file as it was written before the game moved to protobuf (BinaryFormatter through EasySerializer)
[Serializable]
public class GameSettings
{
	public bool m_sfxOn = true;
	public float m_sfxVolume = 1.0f;
	public bool m_musicOn = true;
	public float m_musicVolume = 1.0f;
	public int m_qualityLevel = -1;
	/// <summary>
	/// -1 means no language chosen yet; otherwise this is a SupportedLanguages value.
	/// </summary>
	public int m_language = -1;
	public int m_lastReleasePatcherDownloadedInt;

	public GameSettings()
	{
	}

	public ProtoClasses.GameSettingsProto ConvertToProto()
	{
		ProtoClasses.GameSettingsProto gameSettingsProto = new ProtoClasses.GameSettingsProto();
		gameSettingsProto.m_sfxOn = m_sfxOn;
		gameSettingsProto.m_sfxVolume = m_sfxVolume;
		gameSettingsProto.m_musicOn = m_musicOn;
		gameSettingsProto.m_musicVolume = m_musicVolume;
		gameSettingsProto.m_qualityLevel = m_qualityLevel;
		gameSettingsProto.m_language = m_language;
		gameSettingsProto.m_lastReleasePatcherDownloadedInt = m_lastReleasePatcherDownloadedInt;
		return gameSettingsProto;
	}
}

// saved as int in GameSettingsProto.m_language (-1: not chosen yet); ToString() names the game string "Language/<name>"
public enum SupportedLanguages
{
	english,
	french,
	italian,
	german,
	spanish,
	vietnamese
}

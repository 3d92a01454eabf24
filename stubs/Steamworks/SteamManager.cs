// Stand-in for the game's SteamManager (Steamworks.NET's script with the game's stats calls): Steam is not initialised, as on a machine without the Steam client.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	//Steam is not initialised: the stat is not sent
	public static void SetStat(AchievementStats stat, int value)
	{
	}

	//Steam is not initialised: the stats are not sent
	public static void SetMultipleStats(List<AchievementStats> stats, List<int> values)
	{
	}

	//Steam is not initialised: the achievement is not sent
	public static void AchievementUnlocked(Achievements ach)
	{
	}

	//Steam is not initialised: its language name is empty, which falls back to English
	public static SupportedLanguages GetCurrentGameLanguage()
	{
		return GameStrings.GetLanguageFromSteamAPIName(string.Empty);
	}

	//null without Steam, so the game makes its own user ID
	public static string GetUniqueSteamID()
	{
		return null;
	}

	//null without Steam, so the player enters a name
	public static string GetSteamName()
	{
		return null;
	}
}

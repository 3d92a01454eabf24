using Kongregate;

//the game's wrapper over the Kongregate Kartridge SDK; does nothing unless initialized (Kartridge run mode)
public static class Kartridge
{
	public const string C_STAT_SPICE_COLLECTED = "SpiceCollected";
	public const string C_STAT_STRAWBERRY_FIELD_MASTERY = "StrawberryFieldMastery";
	public const string C_STAT_CARROT_FARM_MASTERY = "CarrotFarmMastery";
	public const string C_STAT_PINEAPPLE_PARADISE_MASTERY = "PineappleParadiseMastery";
	public const string C_STAT_TOTAL_HIGH_SCORE = "TotalHighScore";

	static bool m_initialized = false;

	public static void Initialize()
	{
		KartridgeBindings.KongregateAPI_Initialize();
		m_initialized = true;
	}

	public static void FrameUpdate()
	{
		if (!m_initialized)
		{
			return;
		}

		KartridgeBindings.KongregateAPI_Update();
	}

	public static void SubmitStat(string statName, long value)
	{
		if (!m_initialized)
		{
			return;
		}

		KartridgeBindings.KongregateAPI_Stats_Submit(statName, value);
	}

	//null when no Kartridge user is signed in
	public static string GetUsername()
	{
		if (!m_initialized)
		{
			return null;
		}

		return KartridgeBindings.KongregateAPI_GetUsername();
	}
}

using UnityEngine;

public static class GameConstants
{
	// game loops: FixedPoint.ToGameLoops turns one second into 16 loops (16.16 value >> 12)
	public const int C_GAME_LOOPS_PER_SECOND = 16;
	public static readonly FixedPoint C_FIXED_TIME_STEP = new FixedPoint(1, C_GAME_LOOPS_PER_SECOND);

	// victory levels: 0 = all cake stolen, 1 = stolen cake, 2 = touched cake, 3 = untouched
	public const int C_MIN_VIC_LEVEL = 0;
	public const int C_MAX_VIC_LEVEL = 3;

	// day/night transition
	public const float C_TRANSITION_TIME = 1.0f;
	public static readonly Color C_DAY_TINT = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static readonly Color C_NIGHT_TINT_BACKGROUND = new Color(0.35f, 0.4f, 0.65f, 1.0f);
	public static readonly Color C_NIGHT_TINT_STRUCTURES = new Color(0.6f, 0.65f, 0.85f, 1.0f);

	// z of the grid lines
	public const float C_GRID_LAYER = 0.0f;

	// scenes
	public const string C_MASTER_SCENE_NAME = "Master";

	// files below Application.persistentDataPath (callers add "/" before the directories and the progress file)
	public const string C_PROGRESS_FILE = "progress.dat";
	public const string C_SETTINGS_FILE = "/settings.dat";
	public const string C_EMAILS_GATHERED_FILE = "/emails.txt";
	public const string C_SAVE_DIR = "saves/";
	public const string C_REPLAY_SAVE_DIR = "replays/";
	public const string C_RESUME_SAVE_DIR = "resume/";

	// spawn data: Resources.Load path of a level's spawn file (below Resources/, without extension), and where the wave editor writes it
	public const string C_SPAWN_DATA_DIR_RESOURCES = "SpawnData/";
	public const string C_SPAWN_DATA_DIR = "Resources/SpawnData/";
	public const string C_SPAWN_DATA_EXT = ".xml";

	// balance tests
	public const string C_BALANCE_TEST_DIR = "BalanceTests/";
	public const string C_BALANCE_TEST_OUTPUT_FILE = "BalanceTestResults"; // beside the tests' folder: a file in it would be listed as a test
	public const string C_BALANCE_TEST_OUTPUT_EXT = ".csv";

	// screenshots
	public const string C_LEVEL_PREVIEW_PATH = "LevelPreviews/";
	public const string C_TEST_SCREENSHOT_PATH = "Screenshots/";

	// patcher download (Windows builds)
	public const string C_TEMP_DIR = "temp/";
	public const string C_BUILD_ZIP_FILE = "build.zip";
	public const string C_EXTRACT_DIR = "extract/";
	public const string C_PATCHER_EXE_FILE_WIN = "Patcher.exe";
	public const string C_PATCHER_DEBUG_EXE_FILE_WIN = "PatcherDebug.exe";
	public const string C_PATCHER_DATA_DIR_WIN = "Patcher_Data";
	public const string C_PATCHER_DEBUG_DATA_DIR_WIN = "PatcherDebug_Data";
	// queryLatestBuildID.php answers a patcher build as this prefix + ID (+ "_DEBUG", "_Mac")
	public const string C_PATCHER_PREFIX = "Patcher_";

	// keys for Util.Encrypt: base 64 of 32 bytes (256 bit)
	public const string C_DL_PW = "download";
	public const string C_DL_BASE_64_KEY = "ZG93bmxvYWQta2V5LWRvd25sb2FkLWtleS1kb3dubG8=";
	public const string C_SCORES_BASE_64_KEY = "c2NvcmVzLWtleS1zY29yZXMta2V5LXNjb3Jlcy1rZXk=";
	public const string C_SAVE_SIGN_BASE_64_KEY = "c2F2ZXNpZ24ta2V5LXNhdmVzaWduLWtleS1zYXZlcyE=";

	// outside services
	public const string C_IOS_LEADERBOARD_ID = "IOS_LEADERBOARD_ID";
	public const ulong C_KARTRIDGE_GAME_ID = 0;
}

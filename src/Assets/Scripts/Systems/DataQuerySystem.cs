using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class DataQuerySystem : MonoBehaviour
{
    public int m_maxRequestsPerSecond = 144;
    public float m_requestWaitTime = 1.0f / 16.0f;

    private static DataQuerySystem m_instance = null;

    private const string C_GET_LEADERBOARD = "https://game-server.example/cgi-bin/getLeaderboard.php";
    private const string C_GET_TOTAL_LEADERBOARD = "https://game-server.example/cgi-bin/getTotalLeaderboard.php";
    private const string C_GET_BUILD = "https://www.game-server.example/cgi-bin/getLatestBuild.php";

    private float m_lastRequestCountUpdate = 0.0f;
    private int m_requestCount = 0;


    public static DataQuerySystem Get()
    {
        return m_instance;
    }


    void Awake()
    {
        m_instance = this;
    }


    public void FrameUpdate()
    {
        if (Time.time - m_lastRequestCountUpdate >= 1.0f)
        {
            m_requestCount = 0;
            m_lastRequestCountUpdate = Time.time;
        }
    }


    //===============================================Leaderboards===============================================


    public void QueryLeaderboards(List<string> levels)
    {
        StartCoroutine(RequestLeaderboardData(levels));
    }


    IEnumerator RequestLeaderboardData(List<string> levels)
    {
        for (int i = 0; i < levels.Count; ++i)
        {
            while (m_requestCount >= m_maxRequestsPerSecond)
                yield return new WaitForSecondsRealtime(m_requestWaitTime);

            PostLeaderboardGet(C_GET_LEADERBOARD, levels[i], LeaderboardCache.ParseAndStoreData);
        }
    }


    WWW PostLeaderboardGet(string url, string levelName, LeaderboardCallback onComplete)
    {
        ++m_requestCount;

        GameSystem gs = GameSystem.Get();
        WWWForm form = new WWWForm();

        bool followDebugTags = gs.m_debuggingEnabled;
        bool demoMode = gs.m_runMode == RunMode.eventDemo;
        if (gs.m_runMode == RunMode.eventDemo && gs.m_useLiveLeaderboardInDemoMode)
        {
            followDebugTags = false;
            demoMode = false;
        }

        form.AddField("levelName", levelName);
        form.AddField("demoMode", demoMode ? 1 : 0);
        form.AddField("debuggingEnabled", followDebugTags ? 1 : 0);
        form.AddField("levelVersionNumber", GameSystem.Get().m_levelData[levelName].m_versionNumber);
        form.AddField("userID", PlayerProgress.GetUserID());

        WWW www = new WWW(url, form);

        StartCoroutine(WaitForLeaderboardData(www, levelName, onComplete));
        return www;
    }


    IEnumerator WaitForLeaderboardData(WWW www, string levelName, LeaderboardCallback onComplete)
    {
        yield return www;

        if (www.error == null)
            onComplete(levelName, www.text);
        else
        {
            if (www.error.Contains("503 Service Temporarily Unavailable"))
            {
                while (m_requestCount >= m_maxRequestsPerSecond)
                    yield return new WaitForSecondsRealtime(m_requestWaitTime);

                PostLeaderboardGet(www.url, levelName, onComplete);
            }
            else
            {
                onComplete.Invoke(levelName, "ERROR|");
            }
        }
    }


    //===============================================Total Leaderboard===============================================


    public void QueryTotalLeaderboard()
    {
        StartCoroutine(RequestTotalLeaderboardData());
    }


    IEnumerator RequestTotalLeaderboardData()
    {
        while (m_requestCount >= m_maxRequestsPerSecond)
            yield return new WaitForSecondsRealtime(m_requestWaitTime);

        PostTotalLeaderboardGet(C_GET_TOTAL_LEADERBOARD, LeaderboardCache.ParseAndStoreData);
    }


    WWW PostTotalLeaderboardGet(string url, LeaderboardCallback onComplete)
    {
        ++m_requestCount;

        GameSystem gs = GameSystem.Get();
        WWWForm form = new WWWForm();

        bool followDebugTags = gs.m_debuggingEnabled;

        form.AddField("debuggingEnabled", followDebugTags ? 1 : 0);
        form.AddField("userID", PlayerProgress.GetUserID());

        WWW www = new WWW(url, form);

        StartCoroutine(WaitForTotalLeaderboardData(www, onComplete));
        return www;
    }



    IEnumerator WaitForTotalLeaderboardData(WWW www, LeaderboardCallback onComplete)
    {
        yield return www;

        if (www.error == null)
            onComplete(LeaderboardCache.C_TOTAL_LEADERBOARD_NAME, www.text);
        else
        {
            if (www.error.Contains("503 Service Temporarily Unavailable"))
            {
                while (m_requestCount >= m_maxRequestsPerSecond)
                    yield return new WaitForSecondsRealtime(m_requestWaitTime);

                PostTotalLeaderboardGet(www.url, onComplete);
            }
            else
            {
                onComplete.Invoke(LeaderboardCache.C_TOTAL_LEADERBOARD_NAME, "ERROR|");
            }
        }
    }


    //===============================================Downloads Build===============================================

    public void DownloadBuild(string outputFileName)
    {
        StartCoroutine(RequestBuild(outputFileName));
    }


    IEnumerator RequestBuild(string outputFileName)
    {
        while (m_requestCount >= m_maxRequestsPerSecond)
            yield return new WaitForSecondsRealtime(m_requestWaitTime);

        BuildGet(C_GET_BUILD, outputFileName, SaveBuildFile);
    }


    void SaveBuildFile(byte[] fileBytes, string fileName)
    {
        DirectoryInfo dirInfo = new DirectoryInfo(GameConstants.C_TEMP_DIR);
        if (!dirInfo.Exists)
        {
            Directory.CreateDirectory(GameConstants.C_TEMP_DIR);
        }
        File.WriteAllBytes(GameConstants.C_TEMP_DIR + fileName, fileBytes);

        SplashScreenPanel.Get().BuildDownloadComplete();
    }


    WWW BuildGet(string url, string outputFileName, FileQueryCallback onComplete)
    {
        ++m_requestCount;

        // get build target and type
        DebugOrRelease buildTarget = GameSystem.Get().m_debugOrRelease;


        string initializationVectorString;
        string encryptedActionString = Util.Encrypt(GameConstants.C_DL_PW, GameConstants.C_DL_BASE_64_KEY, out initializationVectorString);

        string platformName = string.Empty;
#if UNITY_WEBGL
        platformName = "WEBGL";
#elif UNITY_STANDALONE_WIN
        platformName = "WIN";
#elif UNITY_STANDALONE_OSX
        platformName = "OSX";
#endif

        // make sure we have the appropriate add fields for the platform
        WWWForm form = new WWWForm();
        form.AddField("buildTarget", buildTarget.ToString());
        form.AddField("buildType", "patcher");
        form.AddField("platform", platformName);
        form.AddField("iv", initializationVectorString);
        form.AddField("action", encryptedActionString);

        WWW www = new WWW(url, form);

        SplashScreenPanel.Get().SetCurrentDownload(www);
        StartCoroutine(BuildWaitForRequest(www, outputFileName, onComplete));
        return www;
    }


    IEnumerator BuildWaitForRequest(WWW www, string fileName, FileQueryCallback onComplete)
    {
        yield return www;

        if (www.error == null)
        {
            if (www.text == "noBuild")
                SplashScreenPanel.Get().BuildDownloadFailed();
            else
                onComplete.Invoke(www.bytes, fileName);
        }
        else
        {
            print(www.error);
        }
    }
}

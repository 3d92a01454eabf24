using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;


public class GameStrings : MonoBehaviour
{
    public List<SupportedLanguages> m_supportedLanguages;

    private static GameStrings m_instance = null;

    private static string m_platformTag = "<platform";
    private static string m_endTag = "/>";

    private static string m_desktopTag = "d:";
    private static string m_mobileTag = "m:";
    private static string m_separator = "|";

    private Dictionary<string, string> m_gameStrings;

    public SupportedLanguages m_language { get; private set; }

    public static CultureInfo m_cultureInfo { get; private set; }


    string StringsFile()
    {
        switch (m_language)
        {
            case SupportedLanguages.english:
                return "GameStrings";
            case SupportedLanguages.french:
                return "GameStrings_fr";
            case SupportedLanguages.italian:
                return "GameStrings_it";
            case SupportedLanguages.german:
                return "GameStrings_de";
            case SupportedLanguages.spanish:
                return "GameStrings_es";
            case SupportedLanguages.vietnamese:
                return "GameStrings_vi";
        }

        return "GameStrings";
    }

    public static bool UseUnicodeFont()
    {
        switch (m_instance.m_language)
        {
            case SupportedLanguages.english:
                return false;
            case SupportedLanguages.french:
                return false;
            case SupportedLanguages.italian:
                return false;
            case SupportedLanguages.german:
                return false;
            case SupportedLanguages.spanish:
                return false;
            case SupportedLanguages.vietnamese:
                return true;
        }

        return false;
    }


    void SetCulture()
    {
        switch (m_instance.m_language)
        {
            case SupportedLanguages.english:
                m_cultureInfo = new CultureInfo("en-US");
                break;
            case SupportedLanguages.french:
                m_cultureInfo = new CultureInfo("fr-FR");
                break;
            case SupportedLanguages.italian:
                m_cultureInfo = new CultureInfo("it-IT");
                break;
            case SupportedLanguages.german:
                m_cultureInfo = new CultureInfo("de-DE");
                break;
            case SupportedLanguages.spanish:
                m_cultureInfo = new CultureInfo("es-ES");
                break;
            case SupportedLanguages.vietnamese:
                m_cultureInfo = new CultureInfo("vi-VN");
                break;
        }
    }


    public static SupportedLanguages GetLanguageFromSteamAPIName(string languageName)
    {
        switch (languageName)
        {
            case "english":
                return SupportedLanguages.english;
            case "french":
                return SupportedLanguages.french;
            case "german":
                return SupportedLanguages.german;
            case "italian":
                return SupportedLanguages.italian;
            case "spanish":
                return SupportedLanguages.spanish;
        }

        return SupportedLanguages.english;
    }


    public static SupportedLanguages GetSystemLanguage()
    {
        switch(Application.systemLanguage)
        {
            case SystemLanguage.English:
                return SupportedLanguages.english;
            case SystemLanguage.French:
                return SupportedLanguages.french;
            case SystemLanguage.German:
                return SupportedLanguages.german;
            case SystemLanguage.Italian:
                return SupportedLanguages.italian;
            case SystemLanguage.Spanish:
                return SupportedLanguages.spanish;
        }

        return SupportedLanguages.english;
    }


    public static string LanguageName(SupportedLanguages lang)
    {
        return String("Language/" + lang.ToString());
    }


    void Awake()
    {
        m_instance = this;

        LoadLanguage(SupportedLanguages.english);
    }


    public void LoadLanguage(SupportedLanguages lang)
    {
        m_language = lang;

        SetCulture();

        TextAsset gameStringsFile = UnityEngine.Resources.Load(StringsFile()) as TextAsset;

        int endTagLength = m_endTag.Length;

        m_gameStrings = new Dictionary<string, string>();

#if UNITY_STANDALONE_WIN
        string[] split = gameStringsFile.text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
#else
        string[] split = gameStringsFile.text.Split('\n');
#endif

        foreach (string str in split)
        {
            string mod = str.Replace("\\n", "\n");
            mod = mod.Replace(@"\u00A9", "\u00A9");
            mod = mod.Replace(@"\u2122", "\u2122");
            // check if contains platform tag, remove depending on if we are desktop or mobile
            if (mod.Contains(m_platformTag))
            {
                int platformTagIdx = mod.IndexOf(m_platformTag);
                int platformEndTagIdx = mod.IndexOf(m_endTag) + endTagLength;

                string platformTagString = mod.Substring(platformTagIdx, platformEndTagIdx - platformTagIdx);

                string fullTagReplace = string.Empty;

                int startIdx = 0;
                int endIdx = 0;

                switch (GameSystem.GetPlatformType())
                {
                    case PlatformType.desktop:
                        startIdx = platformTagString.IndexOf(m_desktopTag) + m_desktopTag.Length;
                        break;
                    case PlatformType.mobile:
                        startIdx = platformTagString.IndexOf(m_mobileTag) + m_mobileTag.Length;
                        break;
                }

                for (int i = startIdx; i < platformTagString.Length - 1; ++i)
                {
                    if (platformTagString.Substring(i,1) == m_separator || platformTagString.Substring(i, 2) == m_endTag)
                    {
                        endIdx = i;
                        break;
                    }
                }

                if (startIdx > m_platformTag.Length && endIdx > 0)
                    fullTagReplace = platformTagString.Substring(startIdx, endIdx - startIdx);

                mod = mod.Replace(platformTagString, fullTagReplace);
            }

            int equalsIndex = mod.IndexOf("=");
            if (equalsIndex == -1)
                print("ERROR loading gamestring " + str);
            else
                m_gameStrings.Add(mod.Substring(0, equalsIndex), mod.Substring(equalsIndex + 1));
        }
    }


    public static GameStrings Get()
    {
        return m_instance;
    }


    public static string String(string path)
    {
        if (path == string.Empty)
            return string.Empty;

        Dictionary<string, string> stringList = Get().m_gameStrings;

        if (stringList.ContainsKey(path))
        {
            return GameSystem.Get().m_debugSettings.m_debugGameStrings ? "[GS]" + stringList[path] : stringList[path];
        }

        if (GameSystem.Get().m_debugSettings.m_debugGameStrings)
            print("ERROR GameString " + path + " does not exist.");
        return string.Empty;
    }


    public static string String(string path, object obj)
    {
        string returnVal = String(path);
        if (returnVal == string.Empty)
        {
            return string.Empty;
        }

        for (int i = 0; i < returnVal.Length; ++i)
        {
            // Check for the beginning of a defined parameter <d=x>
            if (i + 3 < returnVal.Length && returnVal.Substring(i, 3) == "<d=")
            {
                // Need to get the parameter name and name of the paramter.
                // Step through characters until finding "/>"
                int paramEndIdx = 0;
                int paramSubstrLength = 0;
                for (int j = i + 3; j < returnVal.Length; ++j)
                {
                    if(returnVal[j] == ',')
                    {
                        paramSubstrLength = Util.IntParseFast(returnVal[j+1].ToString());
                    }

                    if (j + 1 < returnVal.Length && returnVal.Substring(j, 2) == "/>")
                    {
                        paramEndIdx = j;
                        break;
                    }
                }

                int paramNameLength = paramEndIdx;
                if (paramSubstrLength > 0)
                {
                    paramNameLength -= 2;
                }
                string varName = returnVal.Substring(i + 3, paramNameLength - (i + 3));

                string value = ValueFromVariablePath(varName, obj, path);

                if (paramSubstrLength > 0 && paramSubstrLength < value.Length)
                {
                    value = value.Substring(0, paramSubstrLength);
                }

                returnVal = returnVal.Substring(0, i) + value + returnVal.Substring(paramEndIdx + 2);
                i += value.Length - 1;
            }
        }
        return returnVal;
    }


    static string ValueFromVariablePath(string varPath, object obj, string gamestringPath)
    {
        // See if there's a dot, which represents a variable within an object, a.b
        int dotIndex = -1;
        for (int i = 0; i < varPath.Length; ++i)
        {
            if (varPath[i] == '.')
            {
                dotIndex = i;
                break;
            }
        }

        if (dotIndex > -1)
        {
            string firstSection = varPath.Substring(0, dotIndex);
            string restOfString = varPath.Substring(dotIndex + 1);
            FieldInfo firstField = obj.GetType().GetField(firstSection);
            if (firstField == null)
            {
                print("ERROR Could not find field " + firstSection + " on " + obj.GetType() + " while parsing string " + gamestringPath);
                return string.Empty;
            }

            object newObj = firstField.GetValue(obj);
            return newObj == null ? string.Empty : ValueFromVariablePath(restOfString, newObj, gamestringPath);
        }
        else
        {
            FieldInfo field = obj.GetType().GetField(varPath);
            if (field == null)
            {
                print("ERROR Could not find field " + varPath + " on " + obj.GetType() + " while parsing string " + gamestringPath);
                return string.Empty;
            }

            return Convert.ToString(field.GetValue(obj));
        }
    }
}

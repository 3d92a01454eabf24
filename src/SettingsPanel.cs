/*
 * Drives an options panel that fills its dropdowns, checkboxes and sliders from the screen, the
 * quality settings and the saved game settings when it is shown. It also picks which buttons
 * appear for the platform and run mode, and pauses the game. Volume callbacks write straight into
 * the saved settings and the audio mixer as the player moves them. Resolution, fullscreen and
 * quality edits are only collected in the m_intended fields and m_qualityIndex until the apply
 * button starts a coroutine that applies them. Hiding the panel saves settings to disk and
 * unpauses only once every pause panel is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Ionic.Zip;

public class SettingsPanel : UIControl
{
    /// <summary>
    /// Height the panel takes in place of its own when the display controls are hidden, which
    /// happens off standalone or in the twitch demo.
    /// </summary>
    public float m_mobileHeight;
    [Space(10)]
    public UIDropdown m_resolutionsDropdown = null;
    public UILabel m_resolutionsLabel;
    [Space(10)]
    public UIDropdown m_qualityDropdown = null;
    public UILabel    m_qualityLabel;
    [Space(10)]
    public UICheckbox m_fullscreenCheckbox = null;
    [Space(10)]
    public UIButton m_applyButton = null;
    [Space(10)]
    public UIDropdown m_languageDropdown = null;
    [Space(10)]
    public UISlider  m_fxVolumeSlider = null;
    public UICheckbox m_fxOnCheckbox = null;
    [Space(10)]
    public UISlider m_musicVolumeSlider = null;
    public UICheckbox m_musicOnCheckbox = null;
    [Space(10)]
    public UIButton m_restartLevelButton = null;
    public UIButton m_returnToMapButton = null;
    public UIButton m_debugButton = null;
    public UIButton m_resetDemoButton = null;
    public UIButton m_exitToDesktopButton = null;
    public UIButton m_tosButton = null;
    public UIButton m_privacyButton = null;

    /// <summary>
    /// Cleared while OnControlShow fills the controls, so any value-changed callbacks fired by that
    /// setup return early instead of writing back to settings and the mixer.
    /// </summary>
    private bool m_controlsEnabled = true;
    /// <summary>
    /// While false, SetVisible ignores every call, which keeps the panel open during the apply
    /// coroutine's frame waits.
    /// </summary>
    private bool m_canBeClosed     = true;

    /// <summary>
    /// m_resolutionIndex is a dropdown position into m_resolutions, so the two must always be
    /// rebuilt together.
    /// </summary>
    private int m_resolutionIndex = 0;
    List<Resolution> m_resolutions = new List<Resolution>();
    private int m_qualityIndex = 0;
    List<string> m_qualityLevels = new List<string>();

    /// <summary>
    /// Pending display choices, applied only by ApplyButtonClickCoroutine. A default Resolution has
    /// width 0, which the coroutine treats as no resolution chosen.
    /// </summary>
    private bool           m_intendedFullscreen  = true;
    private Resolution     m_intendedResolution  = new Resolution();

    [HideInInspector]
    public string m_privacyPolicyURL = null;
    [HideInInspector]
    public string m_tosURL = null;

    //-----------------------
    // Unity Functions
    //-----------------------

    public override void OnControlShow()
    {
        GameSystem gameSys = GameSystem.Get();

        m_controlsEnabled = false;
        // Only standalone builds outside the twitch demo get the resolution and quality controls;
        // every other case shrinks the panel and hides them.
        if (GameSystem.GetPlatformType() == PlatformType.standalone && gameSys.m_runMode != RunMode.twitchDemo)
        {
            m_resolutions = gameSys.ResolutionsList();
            // The index falls back to 0 when the current screen size is not in the list, and the
            // last match wins if several match. For a 1920x1080 screen and the list 1280x720,
            // 1920x1080, both are shown and entry 1 is selected.
            m_resolutionIndex = 0;

            m_resolutionsDropdown.ClearList();
            List<string> resolutionStrings = new List<string>();
            for (int i = 0; i < m_resolutions.Count; ++i)
            {
                resolutionStrings.Add(m_resolutions[i].width.ToString() + "x" + m_resolutions[i].height.ToString());
                if (m_resolutions[i].width == Screen.width)
                {
                    if (m_resolutions[i].height == Screen.height)
                    {
                        m_resolutionIndex = i;
                    }
                }
            }
            m_resolutionsDropdown.SetList(resolutionStrings);
            m_resolutionsDropdown.SelectItem(m_resolutionIndex);


            m_qualityLevels.Clear();
            // get a list of all names, looked up from gamestrings
            for (int i = 0; i < QualitySettings.names.Length; ++i)
            {
                // Each name is looked up as a gamestring under Quality/ plus the Unity level name,
                // so the dropdown index equals the QualitySettings level index.
                m_qualityLevels.Add(GameStrings.String("Quality/" + QualitySettings.names[i]));
            }
            // The selection comes from the saved quality level, not the running one.
            m_qualityIndex = gameSys.m_gameSettings.m_qualityLevel;
            m_qualityDropdown.ClearList();
            m_qualityDropdown.SetList(m_qualityLevels);
            m_qualityDropdown.SelectItem(m_qualityIndex);

            m_exitToDesktopButton.SetVisible(true);
            m_tosButton.SetVisible(false);
            m_privacyButton.SetVisible(false);
        }
        else
        {
            Vector2 size = GetSize();
            size.y = m_mobileHeight;
            SetSizeRaw(size);

            m_resolutionsDropdown.SetVisible(false);
            m_resolutionsLabel.SetVisible(false);
            m_qualityDropdown.SetVisible(false);
            m_qualityLabel.SetVisible(false);
            m_fullscreenCheckbox.SetVisible(false);
            m_applyButton.SetVisible(false);
            m_exitToDesktopButton.SetVisible(false);
            // Terms and privacy buttons appear only on mobile; other non-standalone platforms hide
            // them as well.
            if(GameSystem.GetPlatformType() == PlatformType.mobile)
            {
                m_tosButton.SetVisible(true);
                m_privacyButton.SetVisible(true);
            }
            else
            {
                m_tosButton.SetVisible(false);
                m_privacyButton.SetVisible(false);
            }
        }
        // The checkbox shows the real fullscreen state, and the apply button is then compared
        // against it.
        m_fullscreenCheckbox.SetChecked(Screen.fullScreen);
        UpdateApplyButtonState();

        m_fxVolumeSlider.SetCurrentValue(gameSys.m_gameSettings.m_sfxVolume);
        m_fxOnCheckbox.SetChecked(gameSys.m_gameSettings.m_sfxOn);
        m_musicVolumeSlider.SetCurrentValue(gameSys.m_gameSettings.m_musicVolume);
        m_musicOnCheckbox.SetChecked(gameSys.m_gameSettings.m_musicOn);

        string activeLevel = gameSys.m_activeLevelID;
        // The splash screen counts as the world map here, so neither screen offers restart or
        // return to map.
        bool isWorldMap = (activeLevel == gameSys.m_worldMapLevel.m_id || activeLevel == gameSys.m_splashScreenLevel.m_id);
        m_restartLevelButton.SetVisible(!isWorldMap);
        // Return to map shows only outside the event demo, after every tutorial level is complete,
        // and when not already on the map or splash screen.
        if (gameSys.m_runMode != RunMode.eventDemo &&
            PlayerProgress.GetTutorialLevelsCompleted() >= gameSys.m_tutorialLevels.Count && 
            !isWorldMap)
        {
            m_returnToMapButton.SetVisible(true);
        }
        else
        {
            m_returnToMapButton.SetVisible(false);
        }

        m_debugButton.SetVisible(gameSys.m_debuggingEnabled);
        m_resetDemoButton.SetVisible(gameSys.m_runMode == RunMode.eventDemo && GameSystem.GetPlatformType() == PlatformType.mobile);
        // This overrides the standalone branch, so exit stays hidden in the event demo even on
        // standalone.
        if (GameSystem.GetPlatformType() == PlatformType.mobile || gameSys.m_runMode == RunMode.eventDemo)
        {
            m_exitToDesktopButton.SetVisible(false);
        }

        List<SupportedLanguages> languages  = GameStrings.Get().m_supportedLanguages;
        List<string> availLanguages = new List<string>();
        int selection = 0;
        for(int i = 0; i < languages.Count;++i)
        {
            availLanguages.Add(GameStrings.LanguageName(languages[i]));
            // If the saved language is not supported, the first entry stays selected. The dropdown
            // keeps the supported list's order, which LanguageDropdownChanged relies on.
            if (gameSys.m_gameSettings.m_language == ((int)languages[i])) { selection = i; }
        }

        
        m_languageDropdown.SetList(availLanguages);
        m_languageDropdown.SelectItem(selection);
        m_controlsEnabled = true;

        // Pausing comes last, after the controls are enabled again.
        gameSys.SetPaused(true);
    }

    public override void OnControlHide()
    {
        GameSystem gameSys = GameSystem.Get();
        // Writing on every hide persists the volume changes the slider and checkbox callbacks made
        // live.
        gameSys.WriteGameSettingsToDisk();

        // Another open pause panel keeps the game paused.
        if (UISystem.Get().AllPausePanelsClosed() == true)
        {
            gameSys.SetPaused(false);
        }
    }

    public override void SetVisible(bool visible)
    {
        // Blocks showing as well as hiding while the apply coroutine waits.
        if(m_canBeClosed == false)
        {
            return;
        }
        base.SetVisible(visible);
    }

    //-----------------------
    // Dropdown callbacks
    //-----------------------

    public void ResolutionsDropdownValueChanged()
    {
        m_resolutionIndex = m_resolutionsDropdown.CurrentSelectionIndex();
        // Indexes m_resolutions directly, so the dropdown entries must match that list one for
        // one.
        m_intendedResolution = m_resolutions[m_resolutionIndex];
        UpdateApplyButtonState();
    }

    public void QualityDropdownValueChanged()
    {
        m_qualityIndex = m_qualityDropdown.CurrentSelectionIndex();
        UpdateApplyButtonState();
    }

    public void FullscreenCheckboxValueChanged()
    {
        m_intendedFullscreen = m_fullscreenCheckbox.GetChecked();
        UpdateApplyButtonState();
    }

    /// <summary>
    /// Apply is enabled when any pending value differs from the live screen state or the saved
    /// quality level; after a successful apply they compare equal and it disables.
    /// </summary>
    private void UpdateApplyButtonState()
    {
        if (m_intendedFullscreen != Screen.fullScreen ||
            m_intendedResolution.width != Screen.width ||
            m_intendedResolution.height != Screen.height ||
            m_qualityIndex != GameSystem.Get().m_gameSettings.m_qualityLevel)
        {
            m_applyButton.SetEnabled(true);
        }
        else
        {
            m_applyButton.SetEnabled(false);
        }
    }

    //-----------------------
    // Button Click Callbacks
    //-----------------------

    public void ApplyButtonClick()
    {
        // Display settings are never applied on mobile.
        if (GameSystem.GetPlatformType() == PlatformType.mobile) { return; }

        StartCoroutine(ApplyButtonClickCoroutine());
    }

    public IEnumerator ApplyButtonClickCoroutine()
    {
        GameSystem gameSys = GameSystem.Get();

        // Width 0 means no resolution was picked, so only the fullscreen state changes.
        if (m_intendedResolution.width != 0)
        {
            Screen.SetResolution(m_intendedResolution.width, 
                                 m_intendedResolution.height,
                                 m_intendedFullscreen);
        }
        else
        {
            Screen.fullScreen = m_intendedFullscreen;
        }
        // The true argument lets Unity apply expensive changes such as anti-aliasing at once.
        QualitySettings.SetQualityLevel(m_qualityIndex, true);
        m_applyButton.SetEnabled(false);

        // ensure the settings panels stay open while the changes happen
        m_canBeClosed = false;
        // Two end-of-frame waits give the new resolution time to take effect before the camera and
        // the list read the screen size.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        m_canBeClosed = true;

        Level level = Level.Get();
        if (level)
        {
            // The main camera is resized for the new screen only when a level is loaded.
            level.m_mainCamera.UpdateCameraSize();
        }

        // re-sync all settings
        m_resolutions = gameSys.ResolutionsList();
        m_resolutionIndex = 0;
        m_resolutionsDropdown.ClearList();
        List<string> resolutionStrings = new List<string>();
        for (int i = 0; i < m_resolutions.Count; ++i)
        {
            resolutionStrings.Add(m_resolutions[i].width.ToString() + "x" + m_resolutions[i].height.ToString());
            if (m_resolutions[i].width == Screen.width)
            {
                if (m_resolutions[i].height == Screen.height)
                {
                    m_resolutionIndex = i;
                }
            }
        }
        m_resolutionsDropdown.SetList(resolutionStrings);
        m_resolutionsDropdown.SelectItem(m_resolutionIndex);

        // Quality goes into the saved settings only after it has been applied.
        gameSys.m_gameSettings.m_qualityLevel = m_qualityIndex;
        gameSys.WriteGameSettingsToDisk();
    }

    // Volume Dropdowns

    public void FXOnCheckboxValueChanged()
    {
        // Unchecking sends the decibel value of 0 percent, and checking restores the stored slider
        // volume; the saved flag changes either way.
        if (m_controlsEnabled == false) { return; }

        bool value = m_fxOnCheckbox.GetChecked();
        GameSystem.Get().m_gameSettings.m_sfxOn = value;
        float dbValue;
        if (value)
        {
            dbValue = Util.PercentToDB(GameSystem.Get().m_gameSettings.m_sfxVolume);
        }
        else
        {
            dbValue = Util.PercentToDB(0.0f);
        }

        // Writes the exposed mixer parameter for player effects; the music callbacks use a
        // separate parameter.
        AudioEngine.Get().m_masterMixer.SetFloat("PlayerFXVolumeSetting", dbValue);
    }

    public void FXVolumeSliderValueChanged()
    {
        if (m_controlsEnabled == false) { return; }

        // The slider value is saved even while muted, so switching the sound back on restores it.
        bool checkboxValue = m_fxOnCheckbox.GetChecked();
        float sliderValue = m_fxVolumeSlider.GetCurrentValueFloat();
        GameSystem.Get().m_gameSettings.m_sfxVolume = sliderValue;

        float dbValue;
        if (checkboxValue)
        {
            dbValue = Util.PercentToDB(sliderValue);
        }
        else
        {
            dbValue = Util.PercentToDB(0.0f);
        }

        AudioEngine.Get().m_masterMixer.SetFloat("PlayerFXVolumeSetting", dbValue);
    }

    public void MusicOnCheckboxValueChanged()
    {
        if (m_controlsEnabled == false) { return; }

        bool value = m_musicOnCheckbox.GetChecked();
        GameSystem.Get().m_gameSettings.m_musicOn = value;
        float dbValue;
        if (value)
        {
            dbValue = Util.PercentToDB(GameSystem.Get().m_gameSettings.m_musicVolume);
        }
        else
        {
            dbValue = Util.PercentToDB(0.0f);
        }
        AudioEngine.Get().m_masterMixer.SetFloat("PlayerMusicVolumeSetting", dbValue);
    }

    public void MusicVolumeSliderValueChanged()
    {
        if (m_controlsEnabled == false) { return; }

        bool checkboxValue = m_musicOnCheckbox.GetChecked();
        float sliderValue = m_musicVolumeSlider.GetCurrentValueFloat();
        GameSystem.Get().m_gameSettings.m_musicVolume = sliderValue;
        float dbValue;
        if (checkboxValue)
        {
            dbValue = Util.PercentToDB(sliderValue);
        }
        else
        {
            dbValue = Util.PercentToDB(0.0f);
        }
        AudioEngine.Get().m_masterMixer.SetFloat("PlayerMusicVolumeSetting", dbValue);
    }

    public void RestartLevelButtonClick()
    {
        GameSystem gameSys = GameSystem.Get();
        gameSys.ResetLevel();
        // OnControlHide unpauses only if no other pause panel is open, and this explicit call then
        // unpauses regardless.
        SetVisible(false);
        gameSys.SetPaused(false);
    }

    public void ReturnToMapButtonClick()
    {
        GameSystem gameSys = GameSystem.Get();

        // Progress goes to the resume save before the world map load replaces the level.
        gameSys.WriteResumeSaveToDisk();
        gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);

        SetVisible(false);
        gameSys.SetPaused(false);
    }

    public void QuitButtonClicked()
    {
        // Quitting is allowed only on standalone.
        if (GameSystem.GetPlatformType() != PlatformType.standalone) { return; }
        Application.Quit();
    }

    public void DebugButtonClick()
    {
        UISystem.Get().ToggleDebugMenus();
    }

    public void ResetDemoButtonClick()
    {
        GameSystem.Get().ResetDemo();
    }

    public void CreditsButtonClick()
    {
        UISystem.Get().m_creditsPanel.SetVisible(true);
    }

    //--------------------
    // Language Dropdown
    //--------------------

    public void LanguageDropdownChanged()
    {
        // The dropdown index maps straight into m_supportedLanguages because OnControlShow built
        // the list in that order.
        SupportedLanguages language = GameStrings.Get().m_supportedLanguages[m_languageDropdown.CurrentSelectionIndex()];
        GameSystem.Get().m_gameSettings.m_language = ((int)language);
        UISystem.Get().ChangeLanguage(language);
    }

    public void TOSButtonClick()
    {
        // Both links go through the external link panel rather than being opened here.
        UISystem.Get().m_externalLinkPanel.PopUpExternalLinkPanel(m_tosURL);
    }

    public void PrivacyButtonClick()
    {
        UISystem.Get().m_externalLinkPanel.PopUpExternalLinkPanel(m_privacyPolicyURL);
    }
}

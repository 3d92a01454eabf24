/*
 * Debug list for a chosen save file: a slider picks a day, and the buttons load that day's day or
 * night state, or play back all nights. Every action but the first needs a save to have been
 * picked.
 */
using UnityEngine;
using ProtoClasses;

public class SaveList : UIList {
	
	public UISlider m_slider;
	public UILabel m_dayCountLabel;
	public UILabel m_timeLabel;
	public UICheckbox m_playbackAbilsCheckbox;
	
	private SaveGameProto m_currentSave = null;
	
	/// <summary>
	/// Loads the save named by the clicked button and sets the slider's max to the highest day
	/// found in its states. With states for days 1, 2 and 2 it becomes 2, and the slider resets to
	/// day 1.
	/// </summary>
	public override void ListButtonClicked(string buttonText) {
		base.ListButtonClicked(buttonText);
		
		m_currentSave = GameSystem.Get().LoadSaveGame(Application.persistentDataPath + "/" + GameConstants.C_SAVE_DIR, buttonText);
		
		int maxDay = 0;
		for (int i = 0; i < m_currentSave.m_gameStates.Count; ++i) {
			maxDay = Mathf.Max(maxDay, m_currentSave.m_gameStates[i].m_currentDay);
		}
		
		m_slider.SetMaxValue(maxDay);
		
		m_slider.SetCurrentValue(1);
		UpdateStateUI();
	}
	
	
	private void LoadGameState(int index) {
		GameSystem.Get().LoadState(m_currentSave, index, m_playbackAbilsCheckbox.GetChecked());
	}
	
	public void LoadDayButtonClicked() {
		int day = m_slider.GetCurrentValue();
		int index = Util.StateIndexForSpecificState(m_currentSave, day, true);
		
		// A negative index means the save has no state of that kind for the chosen day.
		if (index < 0) {
			print("No day state found for that day index.");
			return;
		}
		
		LoadGameState(index);
		UISystem.Get().ToggleDebugMenus();
	}
	
	public void LoadNightButtonClicked() {
		int day = m_slider.GetCurrentValue();
		int index = Util.StateIndexForSpecificState(m_currentSave, day, false);
		
		if (index < 0) {
			print("No night state found for that day index.");
			return;
		}
		
		LoadGameState(index);
		UISystem.Get().ToggleDebugMenus();
	}
	
	public void PlaybackAllButtonClicked() {
		GameSystem.Get().StartPlaybackNightsCoroutine(m_currentSave);		
		UISystem.Get().ToggleDebugMenus();
	}
	
	/// <summary>
	/// Shows "day/max" and the elapsed time from that day's day state, or an empty time when there
	/// is none.
	/// </summary>
	public void UpdateStateUI() {
		int day = m_slider.GetCurrentValue();
		int dayIndex = Util.StateIndexForSpecificState(m_currentSave, day, true);
		GameStateProto state = dayIndex < 0 ? null : m_currentSave.m_gameStates[dayIndex];
		
		m_dayCountLabel.SetText(day + "/" + m_slider.GetMaxValue());
		
		m_timeLabel.SetText(state == null ? string.Empty : Util.FormatTimestamp(state.m_timeElapsed));
	}
}

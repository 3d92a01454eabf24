/*
 * Spawn point picker: a clicked button's text becomes the selected-point label and is passed to
 * WaveEditorPanel.SpawnPointSelected.
 */
using UnityEngine;

public class SpawnPointList : UIList
{
    public WaveEditorPanel m_waveEditorPanel;

    public UILabel m_selectedPointLabel;

    public override void ListButtonClicked(string buttonText)
    {
        this.m_selectedPointLabel.SetText(buttonText);
        this.m_waveEditorPanel.SpawnPointSelected(buttonText);
    }
}

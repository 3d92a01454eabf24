/// <summary>
/// Drives a spawn point's timer bar and wave preview. SetTotalTime sets the bar's maximum and then
/// its current value. SetRemainingTime hides the bar at zero or below and otherwise shows it with
/// the remaining time. SetSwarmPattern and SetCount pass the preview image and count on to the
/// preview.
/// </summary>
public class SpawnPointUI : UIControl
{
    public UISlider m_timerBar;
    public SpawnPreviewWave m_previewWave;

    public void SetTotalTime(FixedPoint time)
    {
        m_timerBar.SetMaxValue((float)time);
        SetRemainingTime(time);
    }

    public void SetRemainingTime(FixedPoint time)
    {
        if (time > FixedPoint.zero)
        {
            m_timerBar.SetCurrentValue((float)time);
            m_timerBar.SetVisible(visible: true);
        }
        else
        {
            m_timerBar.SetVisible(visible: false);
        }
    }

    public void SetSwarmPattern(SwarmPattern pattern)
    {
        m_previewWave.SetImage(pattern.GetPreviewImage());
    }

    public void SetCount(int count)
    {
        m_previewWave.SetCount(count);
    }
}

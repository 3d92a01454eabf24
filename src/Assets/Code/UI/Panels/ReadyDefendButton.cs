using UnityEngine;

public class ReadyDefendButton : UIButton
{
    public string m_mustPlaceCakeString;
    public string m_waitForCakeRepairString;

    public override void MouseEnter()
    {
        base.MouseEnter();

        // The eyes start only on an enabled button, while exit always stops them.
        if (IsEnabled())
        {
            UISystem.Get().m_resourcesPanel.StartNoticeMeEyes();
        }
    }

    public override void MouseExit()
    {
        base.MouseExit();
        //ALWAYS do this on exit because a player may be on the ready
        //button but cake gets placed which turns off hover on the button
        //so you would never get a mouse exit.  By just always doing it
        //the bug is gone
        UISystem.Get().m_resourcesPanel.StopNoticeMeEyes();
    }

    public void ReadyButtonClick()
    {
        // Clicks are ignored unless the animator is in the Day or ReadyGlow state.
        if (!AnimationSystem.IsAnimatorInState(m_animator, AnimStates.Day) && !AnimationSystem.IsAnimatorInState(m_animator, AnimStates.ReadyGlow))
        {
            return;
        }

        UISystem.Get().m_resourcesPanel.HideSpiceTutorial2();

        GameSystem.Get().AdvanceToNextDayOrNight();
    }

    /// <summary>
    /// Enabled only when requested, a cake is placed and its retrieval is complete. The tooltip
    /// names the first unmet condition, checking cake before repair.
    /// </summary>
    public void ReadyButtonSetEnabled(bool enabled)
    {
        bool hasCake = UnitSystem.Get().m_cakeUnit != null;
        bool repaired = Level.Get().m_cakeRetrievalComplete;

        SetEnabled(enabled && hasCake && repaired);

        if (!hasCake)
        {
            SetTooltipTextFromGamestringPath(m_mustPlaceCakeString);
        }
        else if (!repaired)
        {
            SetTooltipTextFromGamestringPath(m_waitForCakeRepairString);
        }
        else
        {
            SetTooltipText(string.Empty);
        }
    }

    public void StartFlashingReadyButton()
    {
        AnimationSystem.SetParamBool(m_animator, AnimParams.readyGlow, true);
    }

    public void StopFlashingReadyButton()
    {
        AnimationSystem.SetParamBool(m_animator, AnimParams.readyGlow, false);
    }

    /// <summary>
    /// Clears the opposite flag so both transitions are never set together.
    /// </summary>
    public void TransitionToDay()
    {
        AnimationSystem.SetParamBool(m_animator, AnimParams.transitionToNight, false);
        AnimationSystem.SetParamBool(m_animator, AnimParams.transitionToDay, true);
    }

    public void TransitionToNight()
    {
        AnimationSystem.SetParamBool(m_animator, AnimParams.transitionToDay, false);
        AnimationSystem.SetParamBool(m_animator, AnimParams.transitionToNight, true);
    }
}

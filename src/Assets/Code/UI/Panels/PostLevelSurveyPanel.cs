/*
 * Post-level survey: the player picks a difficulty, rates fun with stars and writes comments, then
 * skips or submits. Submit swaps to a thank-you label and uploads only the answered fields with
 * the play session ID. Either way, the panel stays up at least m_minDisplayTimeAfterSubmit real
 * seconds before telling GameSystem the survey is done and hiding. Reset clears the answers and
 * leaves the panel hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PostLevelSurveyPanel : UIControl
{
    public float m_minDisplayTimeAfterSubmit;
    public UIControl m_surveyControls;
    public UILabel m_thankYouLabel;
    public UIControl m_errorControls;
    public UILabel m_errorTextLabel;
    public UIRadioButton m_tooEasyRadio;
    public UIRadioButton m_justRightRadio;
    public UIRadioButton m_tooHardRadio;
    public List<StarRatingButton> m_stars;
    public UIEditBox m_commentsEditBox;
    public UICheckbox m_dontShowMeThisCheckbox;

    /// <summary>
    /// none and 0 mean unanswered, and keep those fields out of the upload.
    /// </summary>
    private PostLevelSurveyDifficulty m_difficulty;
    private int m_funFactor;
    private float m_submitTime;

    public void Reset()
    {
        m_difficulty = PostLevelSurveyDifficulty.none;
        m_funFactor = 0;
        m_submitTime = 0f;

        m_surveyControls.SetVisible(true);
        m_thankYouLabel.SetVisible(false);
        m_errorControls.SetVisible(false);
        m_errorTextLabel.SetText(string.Empty);

        m_tooEasyRadio.SetChecked(false);
        m_justRightRadio.SetChecked(false);
        m_tooHardRadio.SetChecked(false);
        for (int i = 0; i < m_stars.Count; i++)
        {
            m_stars[i].Reset();
        }
        m_commentsEditBox.SetText(string.Empty);

        // Reset leaves the panel hidden, so showing the survey is a separate step.
        SetVisible(false);
    }

    public void SetDifficultyTooEasy()
    {
        // The three radio buttons are set by hand so only the chosen one is checked.
        m_difficulty = PostLevelSurveyDifficulty.tooEasy;

        m_tooEasyRadio.SetChecked(true);
        m_justRightRadio.SetChecked(false);
        m_tooHardRadio.SetChecked(false);
    }

    public void SetDifficultyJustRight()
    {
        m_difficulty = PostLevelSurveyDifficulty.justRight;

        m_tooEasyRadio.SetChecked(false);
        m_justRightRadio.SetChecked(true);
        m_tooHardRadio.SetChecked(false);
    }

    public void SetDifficultyTooHard()
    {
        m_difficulty = PostLevelSurveyDifficulty.tooHard;

        m_tooEasyRadio.SetChecked(false);
        m_justRightRadio.SetChecked(false);
        m_tooHardRadio.SetChecked(true);
    }

    public void StarHoverEnter(StarRatingButton button)
    {
        // passed flips after the match, so stars up to and including the hovered one get a
        // temporary fill and the rest are cleared.
        bool passed = false;
        for (int i  = 0; i < m_stars.Count; i++)
        {
            if (!passed)
            {
                m_stars[i].SetTempFill(true);
            }
            else
            {
                m_stars[i].SetTempFill(false);
            }

            if (m_stars[i] == button)
            {
                passed = true;
            }
        }
    }

    public void StarHoverExit()
    {
        for (int i = 0; i < m_stars.Count; i++)
        {
            m_stars[i].ClearTempFill();
        }
    }

    public void StarClick(StarRatingButton button)
    {
        bool passed = false;
        for (int i = 0; i < m_stars.Count; i++)
        {
            if (!passed)
            {
                m_stars[i].SetFilled(true);
            }
            else
            {
                m_stars[i].SetFilled(false);
            }

            if (m_stars[i] == button)
            {
                passed = true;
                // For example, clicking the third star fills stars 1 to 3, empties the rest, and
                // sets m_funFactor to 3.
                m_funFactor = i + 1;
            }
        }
    }

    public void SkipButtonClick()
    {
        if (m_dontShowMeThisCheckbox.GetChecked())
        {
            // Ticking the checkbox turns future surveys off whether the player skips or submits.
            PlayerProgress.SetPostLevelSurveysEnabled(false);
        }
        GameSystem.Get().SurveyDone();
        SetVisible(false);
    }

    public void SubmitButtonClick()
    {
        if (m_dontShowMeThisCheckbox.GetChecked())
        {
            PlayerProgress.SetPostLevelSurveysEnabled(false);
        }

        m_surveyControls.SetVisible(false);
        m_thankYouLabel.SetVisible(true);
        // The submit time starts the minimum display countdown that UploadSurveyData waits on.
        m_submitTime = Time.unscaledTime;

        StartCoroutine(UploadSurveyData());
    }

    public IEnumerator UploadSurveyData()
    {
        int playSessionID = GameSystem.Get().m_playSessionDataID;
        // With no session ID (-1) nothing is sent. The error is shown for the rest of the display
        // time, and the survey still completes.
        if (playSessionID == -1)
        {
            m_errorTextLabel.SetText("No play session ID");
            m_errorControls.SetVisible(true);

            while (Time.unscaledTime < m_submitTime + m_minDisplayTimeAfterSubmit)
            {
                yield return new WaitForSecondsRealtime(0.01f);
            }

            DataSubmitComplete();

            yield break;
        }

        WWWForm form = new WWWForm();

        form.AddField("playSessionEntry", playSessionID);
        // Optional answers are added only when given.
        if (m_difficulty != PostLevelSurveyDifficulty.none)
        {
            form.AddField("difficulty", (int)m_difficulty);
        }
        if (m_funFactor > 0)
        {
            form.AddField("fun", m_funFactor);
        }
        if (m_commentsEditBox.GetText() != string.Empty)
        {
            form.AddField("comments", m_commentsEditBox.GetText());
        }

        WWW w = new WWW("https://game-api.example/cgi-bin/postLevelSurveySubmit.php", form);
        yield return w;

        // A request error is shown but does not stop the survey from completing.
        if (w.error != null)
        {
            print("ERROR " + w.error);
            m_errorTextLabel.SetText(w.error);
            m_errorControls.SetVisible(true);
        }
        w.Dispose();

        // Waits out the rest of the minimum display time, polling in real time.
        while (Time.unscaledTime < m_submitTime + m_minDisplayTimeAfterSubmit)
        {
            yield return new WaitForSecondsRealtime(0.01f);
        }

        DataSubmitComplete();
    }

    private void DataSubmitComplete()
    {
        GameSystem.Get().SurveyDone();
        SetVisible(false);
    }
}

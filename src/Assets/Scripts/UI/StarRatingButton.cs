/*
 * One star in a survey rating row, colored empty, normal (filled) or hover. m_filled holds the
 * committed rating and only Reset and SetFilled change it. SetTempFill recolors without touching
 * m_filled, and ClearTempFill restores the color from it. Hover and click events are passed to the
 * owning survey panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarRatingButton : UIButton {

    public PostLevelSurveyPanel m_surveyPanel;

    public Color m_normalColor;
    public Color m_hoverColor;
    public Color m_emptyColor;

    private bool m_mouseHover;
    
    public bool m_filled { get; private set; }

    protected override void Awake() {
        base.Awake();

        Reset();
    }

    public override void MouseDown() {
        base.MouseDown();
        
        // Pressing shows the normal color as feedback; MouseUp then picks hover first, then
        // filled, then empty.
        m_imageComponent.color = m_normalColor;
    }

    public override void MouseUp() {
        base.MouseUp();

        if (m_mouseHover) {
            m_imageComponent.color = m_hoverColor;
        } else if (m_filled) {
            m_imageComponent.color = m_normalColor;
        } else {
            m_imageComponent.color = m_emptyColor;
        }
    }

    public override void MouseEnter() {
        base.MouseEnter();

        m_surveyPanel.StarHoverEnter(this);

        m_mouseHover = true;
        // This runs after the panel call, so the hover color wins over any color the panel gives
        // this star while it handles the hover.
        m_imageComponent.color = m_hoverColor;
    }

    public override void MouseExit() {
        base.MouseExit();

        m_surveyPanel.StarHoverExit();

        m_mouseHover = false;
        // Leaving restores the committed color, not any temporary fill.
        if (m_filled) {
            m_imageComponent.color = m_normalColor;
        } else {
            m_imageComponent.color = m_emptyColor;
        }
    }

    public void Reset() {
        m_filled = false;
        m_imageComponent.color = m_emptyColor;
    }

    public void SetFilled(bool filled) {
        m_filled = filled;
        if (m_filled) {
            m_imageComponent.color = m_normalColor;
        } else {
            m_imageComponent.color = m_emptyColor;
        }
    }

    public void SetTempFill(bool filled) {
        if (filled) {
            m_imageComponent.color = m_normalColor;
        } else {
            m_imageComponent.color = m_emptyColor;
        }
    }

    public void ClearTempFill() {
        if (m_filled) {
            m_imageComponent.color = m_normalColor;
        } else {
            m_imageComponent.color = m_emptyColor;
        }
    }

    public void OnClick() {
        m_surveyPanel.StarClick(this);
    }
}

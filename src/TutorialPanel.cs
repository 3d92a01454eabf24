/*
 * Shows one tutorial message at a time with an optional prompt to continue, which fades in after a
 * delay. SetTutorialText resets the panel for each new message. FrameUpdate must be called
 * repeatedly to move the fade forward using unscaled time. Click only records a click, and the
 * caller reads m_clickToContinueReady and m_hasBeenClicked.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class TutorialPanel : UIControl
{
    public UIImage m_bgImage;
    public UILabel m_tutorialTextLabel;
    public UILabel m_clickToContinueLabel;

    [Space(10), Tooltip("Controls the layout elements next to the background image. Checked \"Control Child Size\" and disabled \"Width.\".")]
    public Vector2 m_maxSize;

    [SerializeField] private LayoutElement m_labelLayoutElement;

    public float m_clickToContinueDelayTime = 1.0f;
    public float m_clickToContinueFadeInTime = 1.0f;
    /// <summary>
    /// Starts true so FrameUpdate does nothing before the first SetTutorialText.
    /// </summary>
    private bool m_doneFadingIn = true;

    private Color m_baseColor;
    private Color m_noAlphaColor;
    private bool m_clickToContinueEnabled;

    public bool m_clickToContinueReady { get; private set; }
    public bool m_hasBeenClicked { get; private set; }

    private float m_displayTime;

    /// <summary>
    /// Preferred label width read in Awake; SetMaxWidth overrides it only until the next
    /// SetTutorialText.
    /// </summary>
    private float m_defaultMaxWidth = 0.0f;

    protected override void Awake()
    {
        base.Awake();
        m_clickToContinueReady = false;
        m_baseColor = m_clickToContinueLabel.GetColor();
        m_noAlphaColor = m_clickToContinueLabel.GetColor();
        m_noAlphaColor.a = 0.0f;
        m_hasBeenClicked = false;

        m_defaultMaxWidth = m_labelLayoutElement.preferredWidth;
    }

    public void SetMaxWidth(float width)
    {
        m_labelLayoutElement.preferredWidth = width;
    }

    public void FrameUpdate()
    {
        if (m_visible == false ||
            m_clickToContinueEnabled == false ||
            m_doneFadingIn == true)
        {
            return;
        }

        // Unscaled time keeps the fade running while Time.timeScale is 0.
        float timeDisplayed = Time.unscaledTime - m_displayTime;

        if (timeDisplayed < m_clickToContinueDelayTime) { return; }

        m_clickToContinueReady = true;

        // With a 1 s delay and a 1 s fade, the prompt is ready and half visible at 1.5 s, and at 2
        // s it is opaque and updates stop.
        float alphaMod = (timeDisplayed - m_clickToContinueDelayTime) / m_clickToContinueFadeInTime;
        if (alphaMod >= 1.0f)
        {
            m_clickToContinueLabel.SetColor(m_baseColor);
            m_doneFadingIn = true;
        }
        else
        {
            m_clickToContinueLabel.SetColor(Color.Lerp(m_noAlphaColor, m_baseColor, alphaMod));
        }
    }

    public void SetTutorialText(string gamestringLink, bool clickToContinue = true)
    {
        m_labelLayoutElement.preferredWidth = m_defaultMaxWidth;
        m_tutorialTextLabel.SetTextFromGamestringPath(gamestringLink);
        // The prompt starts fully transparent for every new message.
        m_clickToContinueLabel.SetColor(m_noAlphaColor);
        m_hasBeenClicked = false;
        m_clickToContinueReady = false;
        m_clickToContinueEnabled = clickToContinue;
        if (clickToContinue)
        {
            m_doneFadingIn = false;
            m_displayTime = Time.unscaledTime;
            m_clickToContinueLabel.SetVisible(true);
        }
        else
        {
            m_clickToContinueLabel.SetVisible(false);
        }
    }

    public void Click()
    {
        m_hasBeenClicked = true;
    }
}

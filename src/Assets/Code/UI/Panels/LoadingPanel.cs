/*
 * Loading screen that survives scene loads, creates the GameSystem if none exists yet, and fades
 * itself out. FadeOut records a start time. FrameUpdate then fades the background to transparent
 * and the cake image and label from white to clear over UISystem's screen fade time, hiding the
 * panel at the end.
 */
using System.Collections;
using UnityEngine;

public class LoadingPanel : UIControl
{
    public UILoadingControl m_bgImage;
    public UILoadingControl m_cakeImage;
    public UILoadingControl m_label;

    private static LoadingPanel m_instance;

    private bool m_isFading;
    private float m_fadeStartTime;

    private Color m_bgImageColor;
    private Color m_bgImageColorFaded;
    private Color m_clear;

    public static LoadingPanel Get()
    {
        return m_instance;
    }

    protected override void Awake()
    {
        base.Awake();

        m_instance = this;

        // The parent object is kept across scene loads, so the loading screen stays up during
        // level changes.
        DontDestroyOnLoad(transform.parent.gameObject);

        m_bgImageColor = m_bgImage.GetColor();
        m_bgImageColorFaded = new Color(m_bgImageColor.r, m_bgImageColor.g, m_bgImageColor.b, 0f);
        m_clear = new Color(1f, 1f, 1f, 0f);

        StartCoroutine(LoadGameSystem());
    }

    /// <summary>
    /// Overridden with an empty body, so the base Start does not run for this panel.
    /// </summary>
    protected override void Start()
    {
    }

    private IEnumerator LoadGameSystem()
    {
        // After a brief delay, GameSystem is loaded only if no instance exists yet.
        yield return new WaitForSeconds(0.01f);

        if (GameSystem.Get() == null)
        {
            GameSystem.LoadGameSystem(string.Empty);
        }
    }

    public override void OnControlShow()
    {
        m_bgImage.SetColor(m_bgImageColor);
        m_cakeImage.SetColor(Color.white);
        m_label.SetColor(Color.white);
    }

    public void FrameUpdate()
    {
        if (!m_isFading)
        {
            return;
        }

        // t is the elapsed fraction of the fade, clamped to 0..1. With a 0.5 s fade time, 0.25 s
        // after FadeOut gives t = 0.5, so alpha is halfway down.
        float t = Mathf.Clamp((Time.unscaledTime - m_fadeStartTime) / UISystem.Get().m_screenFadeTime, 0f, 1f);

        Color bgImageNewColor = Color.Lerp(m_bgImageColor, m_bgImageColorFaded, t);
        Color cakeImageNewColor = Color.Lerp(Color.white, m_clear, t);

        m_bgImage.SetColor(bgImageNewColor);
        m_cakeImage.SetColor(cakeImageNewColor);
        m_label.SetColor(cakeImageNewColor);

        // The clamp lets t reach exactly 1, which ends the fade and hides the panel.
        if (t == 1f)
        {
            m_isFading = false;
            SetVisible(false);
        }
    }

    public void FadeOut()
    {
        // A hidden panel does not start fading.
        if (!GetVisibleInHierarchy())
        {
            return;
        }

        m_isFading = true;
        m_fadeStartTime = Time.unscaledTime;
    }
}

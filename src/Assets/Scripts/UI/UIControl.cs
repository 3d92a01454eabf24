/*
 * Base for the game's UI widgets. It caches the RectTransform, makes SetVisible keep m_visible in
 * step with the GameObject's active state, and routes mouse presses to the UISystem's current
 * input control. It also holds a tooltip string that the UISystem shows and hides. Subclasses
 * react through the empty show, hide and tooltip hooks. Awake must run before any size or position
 * setter, because those use the cached RectTransform.
 */
using UnityEngine;

public class UIControl : MonoBehaviour
{
    public Animator m_animator;
    public bool m_visible = true;

    [Tooltip("When this is on, clicking this control will set it as the UISystem's current input control.")]
    public bool m_acceptsClicks = true;

    public bool m_tooltipEnabled = true;
    public bool m_blockWorldRaycasts = true;


    public string m_defaultTooltipText = "";
    public Vector3 m_tooltipOffset = new Vector3(0, 0, 0);

    [Tooltip("The normalized position on this control's rect where the tooltip should be anchored to.")]
    public Vector2 m_tooltipAnchor = new Vector2(0, 1);

    [Tooltip("The anchor for the tooltip's rect.")]
    public Vector2 m_tooltipRectAnchorPoint = new Vector2(0, 0);




    public RectTransform m_rectTransform { get; protected set; }
    public string m_tooltipText { get; private set; }


    protected virtual void Awake()
    {
        m_tooltipText = "";

        m_rectTransform = transform.GetComponent<RectTransform>();
    }


    protected virtual void Start()
    {
        // An empty default skips the tooltip lookup. SetVisible then applies the Inspector value
        // of m_visible, so a control authored as hidden is deactivated here and gets
        // OnControlHide.
        if (m_defaultTooltipText != "")
        {
            SetTooltipTextFromGamestringPath(m_defaultTooltipText);
        }

        SetVisible(m_visible);
    }

    void OnDisable()
    {
        // Skipped when UISystem.Get() gives no live object, because hiding the tooltip goes
        // through it.
        if (UISystem.Get())
        {
            SetTooltipVisible(false);
        }
    }

    public virtual void MouseDown()
    {
        if (!m_acceptsClicks)
        {
            return;
        }

        // Only a control that is active in the hierarchy becomes the input control.
        if (GetVisibleInHierarchy())
        {
            UISystem.Get().SetInputControl(this);
        }
    }
    public virtual void MouseUp()
    {
        if (!m_acceptsClicks)
        {
            return;
        }

        UISystem.Get().ClearInputControl();
    }

    public virtual void MouseEnter()
    {
        SetTooltipVisible(true);
    }
    public virtual void MouseExit()
    {
        SetTooltipVisible(false);
    }

    public virtual void ToggleVisible()
    {
        SetVisible(!m_visible);
    }

    public virtual void SetVisible(bool visible)
    {
        if (!visible)
        {
            // Clearing before deactivation keeps the UISystem from holding a hidden control as its
            // input control.
            if (UISystem.Get().m_currentInputControl == this)
            {
                UISystem.Get().ClearInputControl();
            }
        }

        m_visible = visible;
        gameObject.SetActive(visible);

        if (m_visible)
        {
            OnControlShow();
        }
        else
        {
            OnControlHide();
        }
    }

    public void SetTooltipEnabled(bool enabled)
    {
        m_tooltipEnabled = enabled;
        if (!enabled)
        {
            SetTooltipVisible(false);
        }
    }

    public void SetTooltipVisible(bool visible)
    {
        // A request to show while tooltips are disabled falls through to the hide path.
        if (visible && m_tooltipEnabled)
        {
            OnTooltipShow();
            UISystem.Get().ShowTooltip(this);
        }
        else
        {
            OnTooltipHide();
            UISystem.Get().HideTooltip(this);
        }
    }

    public void SetAnchoredPositionRaw(Vector2 position)
    {
        m_rectTransform.anchoredPosition = position;
    }
    public void SetAnchoredPosition(Vector2 position)
    {
        UISystem ui = UISystem.Get();
        float referenceAspect = ui.m_canvasScaler.referenceResolution.x / ui.m_canvasScaler.referenceResolution.y;
        float actualAspect = (float)Screen.width / (float)Screen.height;
        // Example: a 1920x1080 reference (1.778) on a 1280x1024 screen (1.25) gives
        // normalizedMatch 1.422. With matchWidthOrHeight 0.5, both axes are multiplied by 0.711.
        // With 0, x is left as given and y is multiplied by 1.422.
        float normalizedMatch = referenceAspect / actualAspect;

        float widthInfluence = ui.m_canvasScaler.matchWidthOrHeight;
        float heightInfluence = 1f - widthInfluence;

        if (widthInfluence > 0)
        {
            position.x *= widthInfluence * normalizedMatch;
        }
        if (heightInfluence > 0)
        {
            position.y *= heightInfluence * normalizedMatch;
        }

        m_rectTransform.anchoredPosition = position;
    }
    public Vector2 GetSize()
    {
        return m_rectTransform.sizeDelta;
    }
    public virtual void SetSizeRaw(Vector2 size)
    {
        m_rectTransform.sizeDelta = size;
    }
    public virtual void SetSize(Vector2 size)
    {
        UISystem ui = UISystem.Get();
        float referenceAspect = ui.m_canvasScaler.referenceResolution.x / ui.m_canvasScaler.referenceResolution.y;
        float actualAspect = (float)Screen.width / (float)Screen.height;
        float normalizedMatch = referenceAspect / actualAspect;

        // Both axes use the same factor, so 1.422 turns 100x50 into 142.2x71.1.
        size *= normalizedMatch;

        m_rectTransform.sizeDelta = size;
    }

    public void SetTooltipTextFromGamestringPath(string path)
    {
        m_tooltipText = GameStrings.String(path);
    }

    public void SetTooltipText(string text)
    {
        m_tooltipText = text;
    }

    public virtual void OnControlShow()
    {
    }
    public virtual void OnControlHide()
    {
    }
    public virtual void OnTooltipShow()
    {
    }
    public virtual void OnTooltipHide()
    {
    }


    public bool GetVisibleInHierarchy()
    {
        return gameObject.activeInHierarchy;
    }

    public virtual void LanguageChanged()
    {
        // Only the default tooltip path is looked up again; text set through SetTooltipText stays
        // as it was.
        if (m_defaultTooltipText != "")
        {
            SetTooltipTextFromGamestringPath(m_defaultTooltipText);
        }
    }
}

/*
 * Draws a health bar out of stacked UI sliders, each holding up to m_hpPerBar HP, plus an overlay
 * slider for extra HP and optional tick marks every m_segmentAmount HP. SetMaxValue sizes and
 * enables the sliders and rebuilds the ticks. SetCurrentValue then pours the current HP through
 * the sliders in order, filling each one before the next. In cake mode exactly two sliders are
 * used instead: the first shows HP and the second shows the count set by
 * SetNumberOfUntouchedSlices. With m_hideUntilDamaged set, the bar stays hidden until HP first
 * drops below the maximum.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPBar : MonoBehaviour
{
    public bool m_cakeHPBar = false;
    public bool m_visible = true;
    public bool m_hideUntilDamaged = false;
    public bool m_segmented = true;
    public bool m_useSmallTicks = true;
    public GameObject m_segmentPrefab;
    public RectTransform m_rectTransform;
    public int m_hpPerBar = 1400;
    public int m_segmentAmount = 200;
    public int m_ticksPerLargeSegment = 5;
    public float m_segmentXPadding = 1f;
    public float m_segmentXSize = 0.5f;
    public float m_segmentYSizeFactor = 1f;
    public List<Slider> m_sliders;
    public Slider m_overlaySlider;

    private int m_overlayHP;
    private int m_totalHP;
    private int m_currentHP;
    private int m_sliderMax;
    private int m_numBarsToUse;
    private int m_untouchedSlices;
    private List<UIImage> m_segmentImages = new List<UIImage>();

    private void Start()
    {
        // Shows the bar at start unless it was hidden, or it is hide-until-damaged and still at
        // full HP.
        SetVisible(m_visible && (!m_hideUntilDamaged || m_currentHP < m_totalHP));
    }

    public void SetVisible(bool visible)
    {
        m_visible = visible;
        gameObject.SetActive(visible);
    }

    public void SetMaxValue(int totalHP, int overlayHP)
    {
        // Skips the work when both values are unchanged. A first call with (0, 0) matches the
        // initial fields and therefore does nothing.
        if (m_overlayHP == overlayHP && m_totalHP == totalHP)
        {
            return;
        }

        m_overlayHP = overlayHP;
        m_totalHP = totalHP;
        // Each slider holds at most one bar's worth of non-overlay HP.
        m_sliderMax = Mathf.Min(totalHP - overlayHP, m_hpPerBar);
        if (m_cakeHPBar)
        {
            m_numBarsToUse = 2;
        }
        else
        {
            // Example: totalHP 3000 gives 3000 / 1400 = 2, plus 1, so 3 bars. 2800 also gives 3,
            // which leaves the last bar empty. The result is capped by the slider count.
            m_numBarsToUse = Mathf.Min(totalHP / m_hpPerBar + 1, m_sliders.Count);
        }

        for (int i = 0; i < m_sliders.Count; ++i)
        {
            if (i < m_numBarsToUse)
            {
                m_sliders[i].maxValue = m_sliderMax;
                m_sliders[i].gameObject.SetActive(true);
            }
            else
            {
                m_sliders[i].gameObject.SetActive(false);
            }
        }

        if (overlayHP > 0)
        {
            m_overlaySlider.maxValue = m_sliderMax;
            m_overlaySlider.value = overlayHP;
            m_overlaySlider.gameObject.SetActive(true);
        }
        else
        {
            m_overlaySlider.gameObject.SetActive(false);
        }

        SetUpSegments();
    }

    public void SetCurrentValue(int value)
    {
        m_currentHP = value;
        if (m_cakeHPBar)
        {
            m_sliders[0].value = value;
            m_sliders[1].value = m_untouchedSlices;
        }
        else
        {
            int hp = value;
            // Example with 3000 HP and slider max 1400: the sliders show 1400, 1400 and 200, and
            // hp ends at -1200.
            for (int i = 0; i < m_numBarsToUse; ++i)
            {
                m_sliders[i].value = Mathf.Clamp(hp, 0, m_sliderMax);
                hp -= m_sliderMax;
            }

            if (m_overlayHP > 0)
            {
                // The overlay shows only the HP left over after every active slider is full.
                m_overlaySlider.value = Mathf.Clamp(hp, 0, m_sliderMax);
            }
        }

        if (m_hideUntilDamaged)
        {
            // This only ever shows the bar; nothing in this class hides it again.
            if (value < m_totalHP || (m_cakeHPBar && m_untouchedSlices < m_totalHP))
            {
                SetVisible(true);
            }
        }
    }

    public void SetNumberOfUntouchedSlices(int value)
    {
        m_untouchedSlices = value;
        SetCurrentValue(m_currentHP);
    }

    private void SetUpSegments()
    {
        if (!m_segmented)
        {
            return;
        }

        // Destroys the previous ticks so that repeated SetMaxValue calls do not stack them.
        for (int i = 0; i < m_segmentImages.Count; ++i)
        {
            Destroy(m_segmentImages[i].gameObject);
        }

        m_segmentImages.Clear();
        float barHP = Mathf.Min(m_totalHP - m_overlayHP, m_hpPerBar);
        float segmentHP = m_segmentAmount;
        // Ticks sit between segments. Example: 1400 / 200 gives 7 segments and 6 ticks, and 1300 /
        // 200 rounds up to the same. A bar of one segment or less gets no ticks.
        int tickCount = Mathf.CeilToInt(barHP / segmentHP) - 1;
        if (tickCount < 1)
        {
            return;
        }

        float segmentFraction = segmentHP / barHP;
        for (int j = 0; j < tickCount; j++)
        {
            GameObject tickObject = Instantiate(m_segmentPrefab);
            RectTransform tickRect = tickObject.GetComponent<RectTransform>();
            UIImage tickImage = tickObject.GetComponent<UIImage>();
            float tickHeight = m_rectTransform.rect.height * m_segmentYSizeFactor;
            // Every m_ticksPerLargeSegment-th tick is full height; with 5, these are the 5th, 10th
            // and so on, and the others are half height.
            if (m_useSmallTicks && (j + 1) % m_ticksPerLargeSegment != 0)
            {
                tickHeight /= 2f;
            }

            tickRect.sizeDelta = new Vector2(m_segmentXSize, tickHeight);
            float barWidth = m_rectTransform.rect.width - 2f * m_segmentXPadding;
            // Positions each tick across the padded width. With a fraction of 1/7, tick j = 0
            // lands at 1/7 of barWidth, plus half the padding.
            float x = barWidth * segmentFraction * (j + 1) + m_segmentXPadding / 2f;
            tickObject.transform.SetParent(transform, false);
            tickRect.anchoredPosition = new Vector2(x, 0f);
            m_segmentImages.Add(tickImage);
        }
    }
}

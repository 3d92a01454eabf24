using UnityEngine;

public class RangeIndicator : MonoBehaviour
{
    public RangeIndicatorType m_type;
    private float m_range;

    public void SetRange(FixedPoint range)
    {
        m_range = (float)range;
        // A box stretches only along X, while a circle scales X and Y equally; any other type
        // leaves the scale unchanged.
        switch (m_type)
        {
            case RangeIndicatorType.box:
                gameObject.transform.localScale = new Vector3(m_range, 1f, 1f);
                break;
            case RangeIndicatorType.circle:
                gameObject.transform.localScale = new Vector3(m_range, m_range, 1f);
                break;
        }
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public bool GetVisible()
    {
        // This can be false even after SetVisible(true) if a parent object is inactive.
        return gameObject.activeInHierarchy;
    }
}

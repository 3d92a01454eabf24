/*
 * Wraps a Unity slider. It sets the range and value from ints or floats and reads them back either
 * as floats or rounded down to ints.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISlider : UIControl
{
    public Slider m_slider;

    public void SetMinValue(int value)
    {
        m_slider.minValue = value;
    }

    public void SetMinValue(float value)
    {
        m_slider.minValue = value;
    }

    public void SetMaxValue(int value)
    {
        m_slider.maxValue = value;
    }

    public void SetMaxValue(float value)
    {
        m_slider.maxValue = value;
    }

    public void SetCurrentValue(int value)
    {
        m_slider.value = value;
    }

    public void SetCurrentValue(float value)
    {
        m_slider.value = value;
    }

    public int GetMinValue()
    {
        // FloorToInt rounds down, so 2.7 reads as 2 and -0.5 reads as -1.
        return Mathf.FloorToInt(m_slider.minValue);
    }

    public float GetMinValueFloat()
    {
        return m_slider.minValue;
    }

    public int GetMaxValue()
    {
        return Mathf.FloorToInt(m_slider.maxValue);
    }

    public float GetMaxValueFloat()
    {
        return m_slider.maxValue;
    }

    public int GetCurrentValue()
    {
        // The int read drops the fraction, so a slider at 4.9 reports 4; GetCurrentValueFloat
        // gives the exact value.
        return Mathf.FloorToInt(m_slider.value);
    }

    public float GetCurrentValueFloat()
    {
        return m_slider.value;
    }

    public void SetEnabled(bool enabled)
    {
        m_slider.interactable = enabled;
    }

    public bool IsEnabled()
    {
        return m_slider.interactable;
    }
}

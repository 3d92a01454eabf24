using UnityEngine;

public class TextKicker : MonoBehaviour
{
    public UILabel m_amountLabel;
    public UIImage m_icon;
    public float m_duration = 2f;
    public float m_fadeDelay = 1f;
    public float m_verticalMotion = 1.5f;

    private float m_createTime;
    private Vector3 m_initialPosition;
    private Vector3 m_finalPosition;

    public static TextKicker Create(TextKicker kickerPrefab, string text, Vector2 position, Color textColor)
    {
        if (!UISystem.Get().m_textKickersEnabled)
        {
            return null;
        }

        GameObject gameObject = Instantiate(kickerPrefab.gameObject);
        Vector3 position2 = new Vector3(position.x, position.y, -1f);
        gameObject.transform.position = position2;
        TextKicker component = gameObject.GetComponent<TextKicker>();
        component.m_amountLabel.SetText(text);
        component.m_amountLabel.SetColor(textColor);
        component.m_createTime = Time.time;
        component.m_initialPosition = component.transform.position;
        component.m_finalPosition = component.transform.position;
        component.m_finalPosition.y += component.m_verticalMotion;
        UISystem.Get().RegisterTextKicker(component);
        return component;
    }

    public static TextKicker Create(TextKicker kickerPrefab, string text, Vector2 position)
    {
        return Create(kickerPrefab, text, position, kickerPrefab.m_amountLabel.GetColor());
    }

    public void FrameUpdate()
    {
        float num = Time.time - m_createTime;
        if (num >= m_duration)
        {
            Kill();
        }
        else if (num >= m_fadeDelay)
        {
            float num2 = m_duration - m_fadeDelay;
            float num3 = num - m_fadeDelay;
            float num4 = num3 / num2;
            float a = 1f - num4;
            Color color = m_icon.GetColor();
            color.a = a;
            m_icon.SetColor(color);
            Color color2 = m_amountLabel.GetColor();
            color2.a = a;
            m_amountLabel.SetColor(color2);
        }

        transform.position = Vector3.Lerp(m_initialPosition, m_finalPosition, num / m_duration);
    }

    public void Kill()
    {
        UISystem.Get().UnregisterTextKicker(this);
        Destroy(gameObject);
    }
}

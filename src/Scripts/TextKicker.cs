/*
 * A floating text popup, optionally with an icon, that rises by m_verticalMotion over m_duration
 * seconds, fades out after m_fadeDelay and then destroys itself. Create instantiates the prefab,
 * sets the text, color and start and end positions, and registers the kicker with UISystem. Each
 * FrameUpdate moves and fades it, and Kill unregisters and destroys it.
 */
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
        // Returns null when kickers are disabled, so callers must handle a null result.
        if (!UISystem.Get().m_textKickersEnabled)
        {
            return null;
        }

        GameObject kickerObject = Instantiate(kickerPrefab.gameObject);
        kickerObject.transform.position = new Vector3(position.x, position.y, -1f);
        TextKicker kicker = kickerObject.GetComponent<TextKicker>();
        kicker.m_amountLabel.SetText(text);
        kicker.m_amountLabel.SetColor(textColor);
        kicker.m_createTime = Time.time;
        kicker.m_initialPosition = kicker.transform.position;
        kicker.m_finalPosition = kicker.transform.position;
        kicker.m_finalPosition.y += kicker.m_verticalMotion;
        UISystem.Get().RegisterTextKicker(kicker);
        return kicker;
    }

    public static TextKicker Create(TextKicker kickerPrefab, string text, Vector2 position)
    {
        // Uses the prefab label's own color.
        return Create(kickerPrefab, text, position, kickerPrefab.m_amountLabel.GetColor());
    }

    public void FrameUpdate()
    {
        float age = Time.time - m_createTime;
        if (age >= m_duration)
        {
            Kill();
        }
        else if (age >= m_fadeDelay)
        {
            float fadeDuration = m_duration - m_fadeDelay;
            float fadeTime = age - m_fadeDelay;
            // Example: duration 2 and fadeDelay 1 at age 1.5 give alpha 0.5. Before fadeDelay,
            // alpha is left as it was.
            float alpha = 1f - fadeTime / fadeDuration;
            Color iconColor = m_icon.GetColor();
            iconColor.a = alpha;
            m_icon.SetColor(iconColor);
            Color labelColor = m_amountLabel.GetColor();
            labelColor.a = alpha;
            m_amountLabel.SetColor(labelColor);
        }

        // Still runs in the frame Kill is called, since Unity's Destroy takes effect later. At age
        // 1 of 2, the kicker is halfway up.
        transform.position = Vector3.Lerp(m_initialPosition, m_finalPosition, age / m_duration);
    }

    public void Kill()
    {
        UISystem.Get().UnregisterTextKicker(this);
        Destroy(gameObject);
    }
}

using UnityEngine;

public class RadialMenu : MonoBehaviour
{
    private static RadialMenu m_instance;

    public float m_mobileScale;
    public Command m_commandCancel;
    public UpgradeCommand m_upgradeCommand;
    public CommandButton m_commandButtonCenter;
    public CommandButton m_upgradeButton;
    public StructureUnit m_structure { get; private set; }

    public static RadialMenu Create()
    {
        UISystem uISystem = UISystem.Get();
        GameObject gameObject = Instantiate(uISystem.m_radialMenuPrefab);
        RadialMenu component = gameObject.GetComponent<RadialMenu>();
        m_instance = component;
        if (GameSystem.GetPlatformType() == PlatformType.mobile)
        {
            component.GetComponent<RectTransform>().localScale = new Vector3(component.m_mobileScale, component.m_mobileScale, component.m_mobileScale);
        }

        component.SetVisible(visible: false);
        return component;
    }

    public static RadialMenu Get()
    {
        return m_instance;
    }

    public void FrameUpdate()
    {
        if (GetVisible())
        {
            m_commandButtonCenter.FrameUpdate();
        }
    }

    public void SetStructure(StructureUnit sUnit)
    {
        Vector2 vector;
        Collider2D component = sUnit.GetComponent<Collider2D>();
        if ((bool)component)
        {
            vector = new Vector2(component.offset.x, component.offset.y);
        }
        else
        {
            vector = new Vector2();
        }

        vector += sUnit.m_radialMenuOffset;
        Vector2 vector2 = sUnit.GetPosition();
        Vector3 position = new Vector3(vector2.x + vector.x, vector2.y + vector.y, UISystem.Get().m_radialMenuPrefab.transform.position.z);
        transform.position = position;
        m_structure = sUnit;
        SetCommands();
    }

    public void SetCommands()
    {
        SetVisible(visible: true);
        m_upgradeCommand.SetUpgrade(m_structure);
        if (m_commandCancel.IsVisible())
        {
            m_commandButtonCenter.SetCommand(m_commandCancel);
        }
        else if (m_upgradeCommand.IsVisible())
        {
            m_commandButtonCenter.SetCommand(m_upgradeCommand);
        }
        else if ((bool)m_structure.m_interactCommand)
        {
            m_commandButtonCenter.SetCommand(m_structure.m_interactCommand);
        }
        else
        {
            m_commandButtonCenter.SetCommand(null);
            SetVisible(visible: false);
            return;
        }

        if (GameSystem.GetPlatformType() == PlatformType.mobile)
        {
            m_commandButtonCenter.SetTooltipVisible(visible: true);
        }
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public bool GetVisible()
    {
        return gameObject.activeInHierarchy;
    }
}

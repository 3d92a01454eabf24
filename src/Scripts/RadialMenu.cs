/*
 * A single on-screen radial menu anchored over a selected structure, with one center button whose
 * command depends on the structure's state. Create instantiates it from UISystem's prefab, stores
 * it for Get, scales it on mobile and starts it hidden. SetStructure moves it over a structure and
 * calls SetCommands, which picks the center command or hides the menu when none applies.
 * FrameUpdate forwards to the center button only while the menu is shown.
 */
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
        UISystem uiSystem = UISystem.Get();
        GameObject menuObject = Instantiate(uiSystem.m_radialMenuPrefab);
        RadialMenu menu = menuObject.GetComponent<RadialMenu>();
        // Each Create overwrites the stored instance, so Get returns the most recent menu.
        m_instance = menu;
        if (GameSystem.GetPlatformType() == PlatformType.mobile)
        {
            menu.GetComponent<RectTransform>().localScale = new Vector3(menu.m_mobileScale, menu.m_mobileScale, menu.m_mobileScale);
        }

        menu.SetVisible(visible: false);
        return menu;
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

    public void SetStructure(StructureUnit structure)
    {
        Vector2 offset;
        Collider2D collider = structure.GetComponent<Collider2D>();
        if (collider)
        {
            offset = new Vector2(collider.offset.x, collider.offset.y);
        }
        else
        {
            offset = new Vector2();
        }

        // Final position is the structure position plus the collider offset (if any) plus the
        // structure's own radial offset. The z value comes from the prefab.
        offset += structure.m_radialMenuOffset;
        Vector2 structurePosition = structure.GetPosition();
        Vector3 position = new Vector3(structurePosition.x + offset.x, structurePosition.y + offset.y, UISystem.Get().m_radialMenuPrefab.transform.position.z);
        transform.position = position;
        m_structure = structure;
        SetCommands();
    }

    public void SetCommands()
    {
        // Shows the menu before the checks and hides it again below if no command applies.
        SetVisible(visible: true);
        m_upgradeCommand.SetUpgrade(m_structure);
        // Priority order: cancel, then upgrade (just refreshed for this structure by SetUpgrade),
        // then the structure's own interact command.
        if (m_commandCancel.IsVisible())
        {
            m_commandButtonCenter.SetCommand(m_commandCancel);
        }
        else if (m_upgradeCommand.IsVisible())
        {
            m_commandButtonCenter.SetCommand(m_upgradeCommand);
        }
        else if (m_structure.m_interactCommand)
        {
            m_commandButtonCenter.SetCommand(m_structure.m_interactCommand);
        }
        else
        {
            m_commandButtonCenter.SetCommand(null);
            SetVisible(visible: false);
            return;
        }

        // Reached only when a command was set, so the tooltip never shows on an empty menu.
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
        // Uses activeInHierarchy, so this returns false when a parent is inactive even if the
        // menu's own object is active.
        return gameObject.activeInHierarchy;
    }
}

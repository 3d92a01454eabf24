/// <summary>
/// Shows the FPS counter's value each FrameUpdate and, while debugging is enabled, m_gameLoop; the
/// loop label's visibility is set only when the panel is shown.
/// </summary>
public class DebugOverlaysPanel : UIControl
{
    public UILabel m_fpsLabel;
    public UILabel m_gameLoopLabel;

    public override void OnControlShow()
    {
        m_gameLoopLabel.SetVisible(GameSystem.Get().m_debuggingEnabled);
    }

    public void FrameUpdate()
    {
        GameSystem gameSys = GameSystem.Get();

        m_fpsLabel.SetText(gameSys.m_fpsCounter.FPS());

        if (gameSys.m_debuggingEnabled)
        {
            m_gameLoopLabel.SetText(gameSys.m_gameLoop);
        }
    }
}

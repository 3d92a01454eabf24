/*
 * Serializable group of debug toggles; StructureUI reads m_debugOverlaysEnabled to decide whether
 * to show its debug panel.
 */
using System;

[Serializable]
public class DebugSettings
{
    public bool m_unlimitedResources;
    public bool m_debugOverlaysEnabled;
    public bool m_cakeInvulnerable;
    public bool m_freeAbils;
    public bool m_debugGameStrings;
}

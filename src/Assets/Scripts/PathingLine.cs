/*
 * Draws a path as one LineRenderer, or as child grasshopper line renderers rebuilt from vertex
 * lists, and can pulse their colour toward an error colour. FrameUpdate has to be called from
 * outside, and it moves the flash forward while StartErrorFlashing is on. StopErrorFlashing puts
 * m_color back on every line. m_visible is remembered, so each points update applies it to the
 * game object again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathingLine : MonoBehaviour
{
    public LineRenderer m_lineRenderer;
    public Color m_color;
    public Color m_errorColor;

    public GameObject m_grasshopperLinePrefab;

    /// <summary>
    /// SetPoints and SetGrasshopperPoints both reapply this flag, so a hidden line stays hidden
    /// when its path changes.
    /// </summary>
    public bool m_visible = true;

    public float m_grasshopperFlyZ = -0.5f;

    // error flash
    private bool m_errorFlashing;
    private float m_errorFlashTimer;
    private const float C_ERROR_FLASH_CYCLE_TIME = 0.5f;

    private List<LineRenderer> m_grasshopperLineRenderers = new List<LineRenderer>();

    // ---------------------------------------------

    void Start()
    {
        m_lineRenderer.sortingLayerName = "Sprites";
    }

    public void FrameUpdate()
    {
        if (m_errorFlashing)
        {
            m_errorFlashTimer += Time.deltaTime;

            // The colour ramps like a sawtooth. For example, a timer of 0.45 plus a 0.1 s frame
            // gives 0.55, which wraps to 0.05 and a lerp factor of 0.1, so the colour snaps back
            // near m_color every 0.5 s.
            if (m_errorFlashTimer > C_ERROR_FLASH_CYCLE_TIME)
            {
                m_errorFlashTimer -= C_ERROR_FLASH_CYCLE_TIME;
            }            
            
            Color c = Color.Lerp(m_color, m_errorColor, m_errorFlashTimer / C_ERROR_FLASH_CYCLE_TIME);

            // When grasshopper lines exist, only they flash and the main line keeps its current
            // colour.
            if (m_grasshopperLineRenderers.Count > 0)
            {
                for (int i = 0; i < m_grasshopperLineRenderers.Count; i++)
                {
                    m_grasshopperLineRenderers[i].startColor = c;
                    m_grasshopperLineRenderers[i].endColor = c;
                }
            }
            else
            {
                m_lineRenderer.startColor = c;
                m_lineRenderer.endColor = c;
            }
        }
    }

    public void SetPoints(List<Vector3> points)
    {
        int pointCount = points.Count;
        m_lineRenderer.positionCount = pointCount;

        for (int i = 0; i < pointCount; i++)
        {
            m_lineRenderer.SetPosition(i, points[i]);
        }

        gameObject.SetActive(m_visible);
    }

    public void SetGrasshopperPoints(List<List<Vector3>> vertLists)
    {
        // Earlier grasshopper lines are destroyed and the list is rebuilt. An empty vertLists
        // leaves none, so flashing falls back to the main line.
        for (int i = 0; i < m_grasshopperLineRenderers.Count; i++)
        {
            Destroy(m_grasshopperLineRenderers[i].gameObject);
        }

        m_grasshopperLineRenderers.Clear();

        for (int i = 0; i < vertLists.Count; i++)
        {
            GameObject obj = Instantiate(m_grasshopperLinePrefab);

            obj.name = "GrasshopperLine" + i;            
            obj.transform.SetParent(transform, false);            

            LineRenderer lineRenderer = obj.GetComponent<LineRenderer>();
            lineRenderer.sortingLayerName = "Sprites";
            // New lines start in m_color even while flashing is on; the next FrameUpdate recolours
            // them.
            lineRenderer.startColor = m_color;
            lineRenderer.endColor = m_color;

            List<Vector3> points = vertLists[i];
            int pointCount = points.Count;

            lineRenderer.positionCount = pointCount;

            for (int j = 0; j < pointCount; j++)
            {
                lineRenderer.SetPosition(j, points[j]);
            }

            m_grasshopperLineRenderers.Add(lineRenderer);
        }

        gameObject.SetActive(m_visible);
    }

    public void SetVisible(bool visible)
    {
        m_visible = visible;
        gameObject.SetActive(m_visible);
    }

    public void StartErrorFlashing()
    {
        m_errorFlashing = true;
    }

    public void StopErrorFlashing()
    {
        // The timer is not reset, so a later flash resumes partway through its cycle.
        m_errorFlashing = false;
        m_lineRenderer.startColor = m_color;
        m_lineRenderer.endColor = m_color;
        for (int i = 0; i < m_grasshopperLineRenderers.Count; i++)
        {
            m_grasshopperLineRenderers[i].startColor = m_color;
            m_grasshopperLineRenderers[i].endColor = m_color;
        }
    }
}

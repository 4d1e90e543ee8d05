/*
 * A trail drawn as a curve. Blink samples a three-point Bezier through the first, middle and last
 * point into the line renderer's vertices, and the inherited Update fades the line and then
 * deactivates it.
 */
using UnityEngine;
using System.Collections;

public class BulletSplineTrail : BulletTrail
{
    public int m_qualityParts = 10;

    private int	m_slicesSummaryCount;

    void Awake()
    {
        m_lineRenderer = gameObject.GetComponent<LineRenderer>();
        
        // Fixed vertex budget: for example, 10 parts give (10 + 1) * 2 = 22 vertices, and Blink
        // writes at most this many.
        m_slicesSummaryCount = (m_qualityParts + 1) * 2;
        m_lineRenderer.SetVertexCount(m_slicesSummaryCount);
    }

    protected void Update()
    {
        // Delegates to the base fade-out, which is what makes this trail expire.
        base.Update();
    }

    [ContextMenu("test()")]
    void test()
    {
        Blink(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 1.0f, 0.0f), new Vector3(4, 0,0));
    }

    override public void Blink(Vector3 firstPoint, Vector3 middlePoint, Vector3 lastPoint)
    {
        Vector3	[] splinePoints = new Vector3[3];
        splinePoints[0] = firstPoint;
        splinePoints[1] = middlePoint;
        splinePoints[2] = lastPoint;
        
        // Samples the three control points with m_qualityParts steps and EaseInCubic easing; each
        // item the enumerator yields is a Vector3.
        IEnumerator enumerator = Interpolate.NewBezier(Interpolate.Ease(Interpolate.EaseType.EaseInCubic), splinePoints, m_qualityParts).GetEnumerator();
        if (enumerator != null && enumerator.Current != null) 
        {
            int	slicesCount = 0;
            while (enumerator.MoveNext())
            {
                Vector3 curPoint = (Vector3) enumerator.Current;
                // Samples beyond the vertex budget are dropped.
                if (slicesCount < m_slicesSummaryCount)
                {
                    m_lineRenderer.SetPosition(slicesCount, curPoint);
                }
                
                slicesCount ++;
            }
            
            // Unused vertices are set to lastPoint, so none keeps a position from the previous
            // shot.
            for (; slicesCount < m_slicesSummaryCount; slicesCount++)
            {
                m_lineRenderer.SetPosition(slicesCount, lastPoint);
            }
    	}
    	else
    	{
            Debug.Log("Interpolation doesn't complete!");
    	}

        m_trailColor.a = 1.0f;
        m_lineRenderer.SetColors(m_trailColor, m_trailColor);
        m_trailTimeLeft = m_trailTime;
        gameObject.active = true;
	}
}

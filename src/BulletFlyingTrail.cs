/*
 * Draws a short segment of fixed length that travels from a shot's start point to its end point at
 * a set speed. Blink works out the straight path, the travel time and the segment offset, then
 * activates the object. Each Update moves the segment along that path and does not call the base
 * fade. Once the travel time has run out, the object deactivates itself so a pool can reuse it.
 */
using UnityEngine;

public class BulletFlyingTrail : BulletTrail
{
    public float m_speed = 60.0f;
    public float m_length = 1.4f;
    public float m_width = 0.1f;
    
    private Vector3 m_startPos;
    private Vector3	m_endPos;
    private Vector3	m_curPos;
    private Vector3	m_deltaPos;
    private Vector3	m_lengthVector;
    private	float m_time;
    private float m_fullTime;
    
    void Awake()
    {
        m_lineRenderer = gameObject.GetComponent<LineRenderer>();
        // Two vertices: the tail and the head of the moving segment.
        m_lineRenderer.SetVertexCount(2);
    }
    
    protected void Update()
    {
        m_time += Time.deltaTime;
        
        // With zero distance m_fullTime is 0, so the first Update ends the flight.
        if (m_time >= m_fullTime)
        {
            gameObject.active = false;
            return;
        }
        
        // Fraction of the flight done, from 0 up to just under 1; the tail position is
        // interpolated linearly by hand.
        float v = m_time / m_fullTime;
        m_curPos.x = m_startPos.x + (m_endPos.x - m_startPos.x) * v;
        m_curPos.y = m_startPos.y + (m_endPos.y - m_startPos.y) * v;
        m_curPos.z = m_startPos.z + (m_endPos.z - m_startPos.z) * v;
        m_lineRenderer.SetPosition(0, m_curPos);
        m_lineRenderer.SetPosition(1, m_curPos + m_deltaPos);
    }
    
    [ContextMenu("test()")]
    void test()
    {
        Blink(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 1.0f, 0.0f),	new Vector3(4, 0, 0));
    }
    
    override public void Blink(Vector3 firstPoint, Vector3 middlePoint,	Vector3 lastPoint)
    {
        m_lengthVector = (lastPoint - firstPoint).normalized * m_length;

        m_startPos = firstPoint;
        // The tail stops one segment length short, so the head (m_curPos + m_deltaPos) lands on
        // lastPoint. Example: first (0,0,0), last (4,0,0) and length 1.4 give an end of (2.6,0,0);
        // at speed 60 the flight takes 4 / 60 ≈ 0.067 s.
        m_endPos = lastPoint - m_lengthVector;

        m_fullTime = (lastPoint - firstPoint).magnitude / m_speed;
        m_time = 0;
        
        m_deltaPos = (lastPoint - firstPoint).normalized * m_length;
        // Both vertices start on firstPoint, so the line is collapsed until the first Update
        // places it.
        m_lineRenderer.SetPosition(0, firstPoint);
        m_lineRenderer.SetPosition(1, firstPoint);
        m_trailColor.a = 1.0f;
        m_lineRenderer.SetColors(m_trailColor, m_trailColor);
        m_lineRenderer.SetWidth(m_width, m_width);
        m_trailTimeLeft = m_trailTime;
        gameObject.active = true;
    }
}

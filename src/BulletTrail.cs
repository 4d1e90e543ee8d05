/*
 * Base pooled bullet trail. Blink draws a straight line between the first and last point at full
 * opacity and activates the object. Update fades the line over m_trailTime seconds and then
 * deactivates it so a pool can reuse it; subclasses override Blink to change the shape.
 */
using UnityEngine;

public class BulletTrail : MonoBehaviour
{
    public	float m_trailTime;

    protected LineRenderer m_lineRenderer;
    protected float	m_trailTimeLeft;
    protected Color m_trailColor = Color.white;

    void Awake()
    {
        m_lineRenderer = gameObject.GetComponent<LineRenderer>();
    }


    // Update is called once per frame
    protected void Update()
    {
        m_trailTimeLeft -= Time.deltaTime;
        if (m_trailTimeLeft < 0) 
        {
            gameObject.active = false;
            return;
        }
        // Alpha falls linearly with the time left: with m_trailTime 0.5, after 0.2 s it is 0.3 /
        // 0.5 = 0.6.
        m_trailColor.a = m_trailTimeLeft / m_trailTime;
        m_lineRenderer.SetColors(m_trailColor, m_trailColor);
    }

    public virtual void Blink(Vector3 firstPoint, Vector3 middlePoint, Vector3 lastPoint) 
    {
        // The middle point is ignored in this straight version.
        m_lineRenderer.SetPosition(0, firstPoint);
        m_lineRenderer.SetPosition(1, lastPoint);
        m_trailColor.a = 1.0f;
        m_lineRenderer.SetColors(m_trailColor, m_trailColor);
        m_trailTimeLeft = m_trailTime;
        gameObject.active = true;
    }
}

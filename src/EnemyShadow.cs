/*
 * Places a blob shadow under a source transform each frame. It casts a ray straight down onto the
 * Collision Geometry layer, lays the shadow flat just above the hit point and shrinks it as the
 * gap grows. Nothing happens until SetShadowSource is called; Start caches the components and the
 * layer mask.
 */
using UnityEngine;

public class EnemyShadow : MonoBehaviour
{
    private Transform m_transform;
    private Renderer m_renderer;
    private Transform m_shadowSourceTransform;

    private int m_layerMask;

    private readonly Quaternion m_fixedRotation = Quaternion.Euler(-90, 0, 0);
    private readonly Vector3 m_shadowGap = SHADOW_GAP * Vector3.up;

    private const float PICK_DISTANCE = 2.0f;
    private const float SHADOW_GAP = 0.15f; // this is the distance above the ground the shadow should be so that it doesn't clip.
    private const float MAX_SHADOW_DISTANCE = 2.0f;
    private const float SCALE_AT_MAX_SHADOW_DISTANCE = 0.01F;
    private const float MIN_SHADOW_DISTANCE = 0.2f;
    private const float SCALE_AT_MIN_SHADOW_DISTANCE = 2.0f;

    public void SetShadowSource(Transform t)
    {
        transform.parent = t;
        m_shadowSourceTransform = t;
    }

    void Start()
    {
        m_transform = transform;
        m_renderer = renderer;
        // Turns the layer index into a one-bit mask, so the raycast ignores every other layer.
        m_layerMask = 1 << LayerMask.NameToLayer("Collision Geometry");
    }

    void Update()
    {
        if (m_shadowSourceTransform == null)
            return;

        // This is reset every frame because the shadow is parented to its source and would
        // otherwise take on its rotation.
        m_transform.rotation = m_fixedRotation;

        RaycastHit hit;
        if (Physics.Raycast(m_shadowSourceTransform.position, Vector3.down, out hit, MAX_SHADOW_DISTANCE, m_layerMask))
        {
            float shadowDistance = hit.distance;

            if (shadowDistance > MAX_SHADOW_DISTANCE)
            {
                m_renderer.enabled = false;
                return;
            }
            // Hits closer than 0.2 units are clamped, so the scale tops out at 2.0. A 1.1 hit
            // gives a normalised value of 0.5 and a scale of 2.0 + 0.5 * (0.01 - 2.0) = 1.005.
            if (shadowDistance < MIN_SHADOW_DISTANCE)
            {
                shadowDistance = MIN_SHADOW_DISTANCE;
            }
            // this is [0, 1] which maps to distance in [MIN, MAX]
            var normalised = (shadowDistance - MIN_SHADOW_DISTANCE) / (MAX_SHADOW_DISTANCE - MIN_SHADOW_DISTANCE);
            // this maps the distance range [0, 1] to a scale size range [SCALE_AT_MIN, SCALE_AT_MAX]
            var scaleFactor = SCALE_AT_MIN_SHADOW_DISTANCE + (normalised * (SCALE_AT_MAX_SHADOW_DISTANCE - SCALE_AT_MIN_SHADOW_DISTANCE));

            m_transform.position = hit.point + m_shadowGap;
            m_transform.localScale = scaleFactor * Vector3.one;
            m_renderer.enabled = true;
        }
        else
        {
            // With no Collision Geometry within 2 units below the source, the shadow is hidden.
            m_renderer.enabled = false;
        }
    }
}

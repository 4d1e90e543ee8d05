// Stand-in for the community SplineController and Interpolate scripts used by the game's scripts; written from their callers, not their code.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum eWrapMode { ONCE, LOOP }

public delegate void OnEndCallback();

/// <summary>
/// Moves its transform along a Catmull-Rom spline through the children of SplineRoot (in name
/// order, "Node2" before "Node10") in Duration seconds at even speed, facing the way it moves.
/// AutoClose joins the last node to the first; LOOP starts over at the end, ONCE stops there and
/// calls the end callback.
/// </summary>
public class SplineController : MonoBehaviour
{
    public GameObject SplineRoot;
    public float Duration = 10f;
    public eWrapMode WrapMode = eWrapMode.ONCE;
    public bool AutoStart = true;
    public bool AutoClose;

    OnEndCallback m_onEnd;
    Vector3[] m_points;
    float[] m_distance; // path length up to each point
    bool m_closed;
    bool m_moving;
    float m_time;

    void Start()
    {
        if (AutoStart) StartMoving();
    }

    public void SetOnEndCallback(OnEndCallback cb) { m_onEnd = cb; }

    public void StartMoving()
    {
        Transform root = SplineRoot.transform;
        List<Transform> nodes = new List<Transform>();
        for (int i = 0; i < root.GetChildCount(); i++) nodes.Add(root.GetChild(i));
        nodes.Sort((a, b) => a.name.Length != b.name.Length ? a.name.Length - b.name.Length : string.CompareOrdinal(a.name, b.name));
        m_closed = AutoClose && nodes.Count > 1;
        int n = nodes.Count + (m_closed ? 1 : 0);
        m_points = new Vector3[n];
        m_distance = new float[n];
        for (int i = 0; i < n; i++)
        {
            m_points[i] = nodes[i % nodes.Count].position;
            if (i > 0) m_distance[i] = m_distance[i - 1] + (m_points[i] - m_points[i - 1]).magnitude;
        }
        m_time = 0f;
        m_moving = n > 0;
        if (m_moving) transform.position = m_points[0];
    }

    public void StopMoving() { m_moving = false; }

    void Update()
    {
        if (!m_moving) return;
        m_time += Time.deltaTime;
        bool ended = false;
        if (m_time >= Duration)
        {
            if (WrapMode == eWrapMode.LOOP && Duration > 0f) m_time -= Duration * (float)Math.Floor(m_time / Duration);
            else
            {
                m_time = Duration;
                m_moving = false;
                ended = true;
            }
        }
        Vector3 pos = Sample(Duration > 0f ? m_time / Duration : 1f);
        Vector3 dir = pos - transform.position;
        if (dir.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(dir);
        transform.position = pos;
        if (ended && m_onEnd != null) m_onEnd();
    }

    Vector3 Sample(float t)
    {
        int n = m_points.Length;
        if (n == 1) return m_points[0];
        float d = t * m_distance[n - 1];
        int i = 0;
        while (i < n - 2 && m_distance[i + 1] < d) i++;
        float seg = m_distance[i + 1] - m_distance[i];
        float u = seg > 0f ? (d - m_distance[i]) / seg : 1f;
        Vector3 p0 = Point(i - 1), p1 = m_points[i], p2 = m_points[i + 1], p3 = Point(i + 2);
        Vector3 b = p2 - p0;
        Vector3 c = p0 * 2f - p1 * 5f + p2 * 4f - p3;
        Vector3 e = p1 * 3f - p0 - p2 * 3f + p3;
        return (p1 * 2f + b * u + c * (u * u) + e * (u * u * u)) * 0.5f;
    }

    // The neighbour points: past the ends a closed path wraps round, an open one repeats its end.
    Vector3 Point(int i)
    {
        int n = m_points.Length;
        if (m_closed)
        {
            if (i < 0) return m_points[n - 2];
            if (i >= n) return m_points[1];
        }
        return m_points[Math.Max(0, Math.Min(n - 1, i))];
    }
}

public static class Interpolate
{
    public enum EaseType { EaseInCubic }

    /// <summary>The value at elapsedTime of a change from start by distance that lasts duration.</summary>
    public delegate float Function(float start, float distance, float elapsedTime, float duration);

    public static Function Ease(EaseType type)
    {
        switch (type)
        {
            case EaseType.EaseInCubic: return EaseInCubic;
            default: throw new ArgumentOutOfRangeException("type");
        }
    }

    static float EaseInCubic(float start, float distance, float elapsedTime, float duration)
    {
        float t = duration > 0f ? Math.Min(elapsedTime / duration, 1f) : 1f;
        return start + distance * t * t * t;
    }

    /// <summary>slices + 1 points of the Bezier curve with control points points, from the first to the last, spaced by ease.</summary>
    public static IEnumerable<Vector3> NewBezier(Function ease, Vector3[] points, int slices)
    {
        Vector3[] work = new Vector3[points.Length];
        for (int s = 0; s <= slices; s++)
        {
            float t = ease(0f, 1f, s, slices);
            Array.Copy(points, work, points.Length);
            for (int k = points.Length - 1; k > 0; k--)
                for (int i = 0; i < k; i++) work[i] = Vector3.Lerp(work[i], work[i + 1], t);
            yield return work[0];
        }
    }
}

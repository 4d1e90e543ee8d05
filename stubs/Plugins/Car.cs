// Stand-in for the community Car script used by the game's scripts; written from its callers, not its code.
using System;
using UnityEngine;

/// <summary>
/// A simple car: speed goes toward throttle * topSpeed (units a second), steer turns it (and its
/// front wheels) while it moves. It drives its rigidbody's velocity, keeping the fall from gravity.
/// The suspension values are kept; there are no wheel colliders here.
/// </summary>
public class Car : MonoBehaviour
{
    public Transform[] frontWheels;
    public Transform[] rearWheels;
    public float topSpeed;
    public float suspensionRange;
    public float suspensionDamper;
    public float suspensionSpringFront;
    public float suspensionSpringRear;
    public float throttle;
    public float steer;

    const float Acceleration = 0.25f; // of topSpeed a second
    const float MaxSteerAngle = 30f;  // degrees, front wheels
    const float TurnRate = 60f;       // degrees a second at full steer and top speed

    float m_speed;
    Rigidbody m_body;

    public void SetupCar()
    {
        m_body = rigidbody;
        m_speed = 0f;
    }

    void FixedUpdate()
    {
        float dt = Time.deltaTime;
        float target = throttle * topSpeed;
        float step = Acceleration * topSpeed * dt;
        m_speed = Math.Abs(target - m_speed) <= step ? target : m_speed + Math.Sign(target - m_speed) * step;
        if (topSpeed > 0f) transform.Rotate(0f, steer * TurnRate * dt * m_speed / topSpeed, 0f);
        if (frontWheels != null)
            foreach (Transform wheel in frontWheels) wheel.localEulerAngles = new Vector3(0f, steer * MaxSteerAngle, 0f);
        Vector3 velocity = transform.forward * m_speed;
        if (m_body != null)
        {
            velocity.y = m_body.velocity.y;
            m_body.velocity = velocity;
        }
        else transform.position = transform.position + velocity * dt;
    }
}

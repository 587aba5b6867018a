/*
 * Spins a rigidbody wheel about its local x axis while the up or down arrow is held, and each
 * frame writes its x angular velocity, scaled and clamped, into a material float on the optional
 * renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // Fake per object motion vectors
        float val = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
        {
            // The value is the negated x angular velocity divided by 100, clamped to ±0.25; for
            // example, an x velocity of -20 gives 0.2, and any speed above 25 stays at the clamp.
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(val, -0.250f, 0.250f));
        }
    }
}

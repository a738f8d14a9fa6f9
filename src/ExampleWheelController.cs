/*
 * Spins a Rigidbody wheel with the arrow keys by adding torque about its local x axis. Every frame
 * it passes a clamped, normalised x angular velocity to a shader property on an optional renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    // Public
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // The cap of 100 rad/s is the same 100 used to normalise the angular velocity below.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Up gives negative x torque. Down is checked only when Up isn't held.
            // ForceMode.Acceleration ignores the body's inertia.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0, 0), ForceMode.Acceleration);
        }

        // Update motion vectors uniforms to let the shader know at which rate it should blur the wheel
        float normalizedAngularVelocity = -m_Rigidbody.angularVelocity.x / 100f;

        // The value is clamped to ±0.25, so an x angular velocity of -50 normalises to 0.5 and is
        // sent as 0.25.
        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(normalizedAngularVelocity, -0.25f, 0.25f));
    }

    static class Uniforms
    {
        /// <summary>
        /// The property ID is looked up once, not on every frame.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}

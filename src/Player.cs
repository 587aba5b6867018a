/*
 * Handles first-person punching. Update starts an alternating left/right arm animation on Fire1,
 * with a cooldown. Punch, which is called separately (for example through PunchEventController),
 * sphere-casts forward and pushes any Hitt it hits. It plays a hit or miss sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    public float punchForce = 10f;

    public float maxPunchDistance = 1f;

    public float timeBetweenPunches = 0.5f;

    public LayerMask punchLayerMask;

    private Transform camera;

    private float lastPunchAt;

    private SoundPlayer soundPlayer;

    public Animator armsAnimator;

    private vp_FPInput fpInput;

    private bool leftPunch;

    private void Start()
    {
        camera = Camera.main.transform;
        soundPlayer = GetComponent<SoundPlayer>();
        fpInput = GetComponent<vp_FPInput>();
    }

    private void Update()
    {
        // A press counts only when more than timeBetweenPunches seconds have passed; with 0.5, a
        // press at 1.0 s blocks further presses until after 1.5 s.
        if (Input.GetButtonDown("Fire1") && (Time.time - lastPunchAt > timeBetweenPunches))
        {
            lastPunchAt = Time.time;
            armsAnimator.SetTrigger(leftPunch ? "Punch Left" : "Punch Right");
            leftPunch = !leftPunch;
        }
    }

    public void Punch()
    {
        RaycastHit hit;
        // The 0.4-radius sphere starts 0.2 units behind the camera, so colliders touching the
        // camera are still caught.
        if (Physics.SphereCast(camera.position - (camera.forward * 0.2f), 0.4f, camera.forward, out hit, maxPunchDistance, punchLayerMask))
        {
            HittHitCollider collider = hit.collider.GetComponent<HittHitCollider>();
            // A hit on a collider without HittHitCollider plays no sound.
            if (collider)
            {
                soundPlayer.Play("Punch");
                // camera.forward has unit length, so the pushing vector has length punchForce,
                // which is 10 by default.
                collider.hitt.PunchAt(camera.forward * punchForce, hit.point);
            }
        }
        else
        {
            soundPlayer.Play("Swoosh");
        }
    }

    public void SetMouseSensitivity(float value)
    {
        fpInput.MouseLookSensitivity = new Vector2(value, value);
    }
}

/*
 * Keeps a spherical safe zone and reports whether the player is inside it. Other code sets a
 * target through Radius, and Update eases the actual radius toward it and scales model to match.
 * The game ends once the radius falls below minRadius, the size modelMin shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class SafeSpaceController : MonoBehaviour
{
    public Transform model;

    public Transform modelMin;

    public float maxRadius = 10;

    public float minRadius = 2;

    private Transform player;

    private GameController gameController;

    private float targetRadius;

    private float _radius;

    public float Radius
    {
        get
        {
            return targetRadius;
        }
        set
        {
            // Only the upper bound is enforced, so a target below minRadius is allowed and lets
            // the zone collapse into game over.
            targetRadius = Mathf.Min(value, maxRadius);
        }
    }

    public bool IsPlayerInSafeSpace { get; private set; }

    private void Awake()
    {
        // Starting just above minRadius (2.1 with defaults) and aiming at maxRadius makes the zone
        // grow on load without tripping game over.
        _radius = minRadius + 0.1f;
        targetRadius = maxRadius;
        player = FindObjectOfType<Player>().transform;
        gameController = FindObjectOfType<GameController>();
        modelMin.localScale = Vector3.one * minRadius;
    }

    public void Reset()
    {
        Radius = maxRadius;
    }

    private void Update()
    {
        if (player && player.gameObject.activeSelf)
        {
            // Uses the smoothed radius, not the target, and keeps its last value while the player
            // is inactive.
            IsPlayerInSafeSpace = (player.position - this.transform.position).magnitude < _radius;
        }
        if (!Mathf.Approximately(_radius, targetRadius))
        {
            _radius = Mathf.SmoothDamp(_radius, targetRadius, ref velocity, 0.5f);
            model.localScale = Vector3.one * _radius;
            if (_radius < minRadius)
            {
                // Disabling stops Update, so GameOver is called only once.
                enabled = false;
                gameController.GameOver();
            }
        }
    }

    /// <summary>
    /// SmoothDamp's velocity state, carried between frames.
    /// </summary>
    private float velocity;
}

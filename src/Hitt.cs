/*
 * Drives one enemy that steers toward the player or the safe space with rigidbody forces, takes 34
 * damage per hit, and swaps avatar sprites as its health drops. PunchAt and hard collisions on
 * collisionDamageLayers both call Hit, which stuns the enemy for timeUnconcious seconds, and
 * steering pauses during that time. At zero health Die explodes it, raises onDeath with this
 * instance, and deactivates it five seconds later. Init must run each time the object is reused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// UnityEvent&lt;Hitt&gt; needs a concrete serializable subclass to appear in the inspector.
/// </summary>
[System.Serializable]
public class HittEvent : UnityEvent<Hitt> { }

public class Hitt : MonoBehaviour
{
    public float Health { get; set; }
    public Vector3 targetOffsetY;

    public float maxHealth = 100;
    public float maxMovementSpeed = 1;
    public float minMovementSpeed = 1;
    public float movementSpeed = 1;
    public float rotationSpeed = 1;
    public float timeUnconcious = 3;
    public float knockBackThreshold = 10;
    public float SpawnTime { get; set; }
    public bool onlyHuntPlayer;

    public LayerMask collisionDamageLayers;

    public Text fullname;
    public Text username;
    public Text content;
    public Image eggAvatar;

    public Sprite damageSprite0;
    public Sprite damageSprite1;
    public Sprite damageSprite2;

    public GameObject container;
    public ParticleSystem explosion;
    
    SoundPlayer soundPlayer;
    Player player;
    SafeSpaceController safeSpace;
    new Rigidbody rigidbody;
    Animator animator;

    Vector3 moveDir;
    Vector3 dirToPlayer;
    Vector3 dirToSafeSpace;
    Vector3 targetDir;
    Vector3 velocity;
    float mod;
    float speed;
    
    public UnityEvent onSpawn;
    public HittEvent onDeath;
    public UnityEvent onRehitt;

    void Start()
    {
        player = FindObjectOfType<Player>();
        rigidbody = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        soundPlayer = GetComponent<SoundPlayer>();
        safeSpace = FindObjectOfType<SafeSpaceController>();

        // The boost is the product of two random values times the base minimum speed, so it lies
        // in [0, minMovementSpeed) and leans toward 0. It is added to both bounds, so a range of
        // 1..3 with a boost of 0.25 becomes 1.25..3.25.
        float boost = Random.value * Random.value * minMovementSpeed;
        minMovementSpeed += boost;
        maxMovementSpeed += boost;

        Health = maxHealth;
    }

    /// <summary>
    /// Restores the health, the first sprite, the container and the collider that Explode turned
    /// off; SpawnTime feeds the lifetime score in GameController.
    /// </summary>
    public void Init()
    {
        Health = maxHealth;
        if (eggAvatar) eggAvatar.sprite = damageSprite0;
        container.SetActive(true);
        GetComponent<SphereCollider>().enabled = true;

        if (animator)
            animator.SetTrigger("Spawn");

        SpawnTime = Time.time;

        onSpawn.Invoke();
    }

    void FixedUpdate()
    {
        if (punchTimer > 0)
        {
            // Counts the stun down; steering resumes only once it reaches 0.
            punchTimer = Mathf.Max(0, punchTimer - Time.deltaTime);
        }
        else
        {
            dirToPlayer = (player.transform.position - transform.position) + targetOffsetY;
            dirToSafeSpace = (safeSpace.transform.position - transform.position);

            // Uses squared distances, so no square root is needed for the sphere test.
            bool inSafeSpace = (dirToSafeSpace.sqrMagnitude < safeSpace.Radius*safeSpace.Radius);
            
            // Each hitt inside the safe space shrinks it by 0.12 per second. It chases the player
            // if the player is also inside and otherwise heads for the centre. Outside, it chases
            // a player within 10 units and otherwise heads for the safe space.
            if (!onlyHuntPlayer && inSafeSpace) { 
                safeSpace.Radius -= 0.12f * Time.deltaTime;
                moveDir = (safeSpace.IsPlayerInSafeSpace ? dirToPlayer : dirToSafeSpace);

            }
            else
            {
                moveDir = onlyHuntPlayer || (dirToPlayer.sqrMagnitude < (10f * 10f)) ? 
                    dirToPlayer : dirToSafeSpace;
            }

            // The Lerp factor is (0.15·distance)² and Lerp clamps it to 1, so full speed is
            // reached at about 6.67 units; at 4 units it is 0.36.
            mod = moveDir.magnitude * 0.15f;
            targetDir = Vector3.SmoothDamp(transform.forward, moveDir, ref velocity, rotationSpeed);
            transform.rotation = Quaternion.LookRotation(targetDir);
            
            // No thrust is applied within about 1.41 units of the target, which is where the
            // squared distance equals 2.
            if (moveDir.sqrMagnitude > 2f)
            {
                speed = Mathf.Lerp(minMovementSpeed, maxMovementSpeed, mod * mod);
                rigidbody.AddForce(moveDir.normalized * speed * Time.deltaTime);

                // Follow up vector
                if (transform.position.y > 3)
                {
                    // Above a height of 3 the hitt is pushed down in proportion to its speed;
                    // below 1.25 a fixed force of 10 lifts it.
                    rigidbody.AddForce(-Vector3.up * speed * Time.deltaTime);
                }
                else if (transform.position.y < 1.25f)
                {
                    rigidbody.AddForce(Vector3.up * 10f * Time.deltaTime);
                }
            }
        }
    }

    /// <summary>
    /// The sprite is chosen from the health after the hit: 100 becomes 66 and shows sprite 1, then
    /// 32 shows sprite 2, and the third hit takes it to -2 and starts Die. Only the hit that
    /// crosses from positive to zero or below starts Die, and Die then sets Health to 0.
    /// </summary>
    void Hit()
    {
        animator.SetTrigger("Hit");

        punchTimer = timeUnconcious;

        float newHealth = Health - 34;
        if (eggAvatar)
        {
            if (newHealth <= 34)
            {
                eggAvatar.sprite = damageSprite2;
            } else if (newHealth <= 67)
            {
                eggAvatar.sprite = damageSprite1;
            }
        }

        if (Health > 0 && newHealth <= 0)
        {
            StartCoroutine(Die());
        }
        else
        {
            Health = newHealth;
        }
    }

    void Explode()
    {
        GetComponent<SphereCollider>().enabled = false;
        container.SetActive(false);
        explosion.gameObject.SetActive(true);
    }

    /// <summary>
    /// A short random delay staggers the explosions of hitts that die together; onDeath fires after
    /// the explosion is shown.
    /// </summary>
    IEnumerator Die()
    {
        Health = 0;
        yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
        soundPlayer.Play("Explode");
        Explode();

        onDeath.Invoke(this);
        yield return new WaitForSeconds(5);
        explosion.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void PunchAt(Vector3 force, Vector3 point)
    {
        rigidbody.AddForceAtPosition(force, point, ForceMode.Impulse);
        Hit();
    }

    void OnCollisionEnter(Collision collision)
    {
        // True when the layer bit of the other object is set in the mask.
        bool layerCheck = collisionDamageLayers == (collisionDamageLayers | (1 << collision.gameObject.layer));

        if (collision.impulse.magnitude > knockBackThreshold && layerCheck)
        {
            soundPlayer.Play("Punch");
            if (collision.collider.CompareTag("Hitt"))
            {
                // The flag is static and shared by all hitts. Both hitts in a hard hitt-on-hitt
                // collision toggle it, so only one of the pair sees false and raises onRehitt.
                ignoreCollision = !ignoreCollision;

                if (!ignoreCollision)
                {
                    onRehitt.Invoke();
                }
            }

            // Contact with the player causes no damage.
            if (!collision.collider.CompareTag("Player"))
                Hit();
        }
    }

    float punchTimer;
    static bool ignoreCollision = false;
}

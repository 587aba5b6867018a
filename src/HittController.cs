/*
 * Runs the waves of hitts. A coroutine loop checks every two seconds whether no notifications
 * remain, then resets the safe space. It either shows the next tutorial hint hitt and waits until
 * that hint's death starts a wave, or it spawns a normal wave itself. Each finished wave adds
 * spawnIncrement to spawnCount and advances waveCount. Spawned hitts are placed in a ring around
 * the world origin and given a random user and the next text from HitterContent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HittController : MonoBehaviour
{    
    public GameObject[] hintHitts;
    public int spawnCount = 5;
    public int spawnIncrement = 5;
    public float spawnTime = 3;
    public float waitBeforeSpawn = 2;
    public float waitBetweenWaves = 5;
    public float minRadius = 12;
    public float maxRadius = 20;
    private bool showHints = true;

    public HitterContent content;
    private int spawned = 0;
    private int textCounter;

    private HittPool pool;
    private Player player;
    private GameController gameController;
    private SafeSpaceController safeSpaceController;

    void Awake()
    {
        pool = GetComponent<HittPool>();
        player = GameObject.FindObjectOfType<Player>();
        gameController = GameObject.FindObjectOfType<GameController>();
        safeSpaceController = GameObject.FindObjectOfType<SafeSpaceController>();
        HitterData data = GameObject.FindObjectOfType<HitterData>();
        // Hints default to on when there is no HitterData object.
        showHints = data ? data.ShowTutorial : true;
        foreach (GameObject hintHitt in hintHitts)
        {
            // A hint's death calls NextWave, and the wave it starts raises waveCount, which ends
            // the wait in StartWaves.
            hintHitt.GetComponent<Hitt>().onDeath.AddListener(NextWave);
            hintHitt.SetActive(false);
        }
    }

    bool wasStarted;

    void Start()
    {
        if (!wasStarted)
        {
            StartCoroutine(StartWaves());
        }
        wasStarted = true;
    }

    IEnumerator StartWaves()
    {
        while(true)
        {
            if (gameController.NotificationCount <= 0)
            {
                safeSpaceController.Reset();
                if (showHints && waveCount < hintHitts.Length)
                {
                    // Hint i stays active until killed; waveCount only rises when a wave finishes, so
                    // the loop waits for the wave that the hint's death starts.
                    int hint = waveCount;
                    if (waveCount > 0) yield return new WaitForSeconds(waitBeforeSpawn);
                    // The check keeps an already active hint from being initialised again.
                    if (!hintHitts[waveCount].activeSelf)
                    {
                        hintHitts[waveCount].SetActive(true);
                        hintHitts[waveCount].GetComponent<Hitt>().Init();
                        hintHitts[waveCount].transform.rotation = Quaternion.LookRotation(player.transform.position - hintHitts[waveCount].transform.position);
                    }
                    while (waveCount == hint) yield return null;
                }
                else
                {
                    yield return StartNextWave();
                }

                yield return new WaitForSeconds(waitBetweenWaves);
            }

            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// waveCount rises only after every hitt of the wave has spawned.
    /// </summary>
    IEnumerator StartNextWave()
    {
        yield return new WaitForSeconds(waitBeforeSpawn);

        yield return Spawn();

        spawnCount += spawnIncrement;
        waveCount++;

    }

    public void NextWave(Hitt hitt)
    {
        StartCoroutine(StartNextWave());
    }

    /// <summary>
    /// The first max(5, 30% of spawnCount) hitts arrive 0.1 to 0.3 s apart, and the rest come 0.2
    /// to 1.5 × spawnTime apart. With spawnCount 20 the threshold is 6, so the slow waits begin
    /// after the sixth; below 5, every wait is slow.
    /// </summary>
    IEnumerator Spawn()
    {
        spawned = 0;
        while (spawned < spawnCount)
        {
            spawned++;
            SpawnOne();
            if (spawnCount < 5 || spawned >= Mathf.Max(5, spawnCount * 0.3f))
            {
                yield return new WaitForSeconds(Random.Range(spawnTime * 0.2f, spawnTime * 1.5f));
            }
            else
            {
                yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
            }
        }
    }

    private void SpawnOne()
    {
        Hitt hitt = pool.GetHitt();

        Vector2 point = Random.insideUnitCircle;
        Vector3 direction = new Vector3(point.x, 0, point.y);
        // The direction has a length of at most 1, so the distance from the origin is minRadius
        // plus up to maxRadius; for example, 12 to 32.
        Vector3 position = (direction.normalized * minRadius) + (direction * maxRadius);

        hitt.transform.position = position + (Vector3.up * Random.Range(0.8f, 2.5f));
        // The facing is taken from the ground position, before the height offset is added.
        hitt.transform.rotation = Quaternion.LookRotation(player.transform.position - position);

        // Rounding value × (n-1) gives the two end users half the chance of the others; with n =
        // 3, index 0 covers values below 0.25 and index 2 covers values above 0.75.
        int randomIndex = Mathf.RoundToInt(Random.value * (content.hitterUsers.Length - 1));
        HitterContent.HitterUser user = content.hitterUsers[randomIndex];
        hitt.fullname.text = user.name;
        hitt.username.text = "@" + user.username;
        hitt.content.text = GetText();

        hitt.gameObject.SetActive(true);
        hitt.Init();
        
    }

    int waveCount = 0;

    /// <summary>
    /// Stops the wave loop and any spawning in progress.
    /// </summary>
    public void OnGameOver()
    {
        StopAllCoroutines();
    }

    string GetText()
    {
        // The counter advances before the read, so the first text used is index 1 when there are
        // several; an empty array makes the modulo throw.
        textCounter = (textCounter + 1) % (content.hittContentTexts.Length);
        return content.hittContentTexts[textCounter].text;
    }
}

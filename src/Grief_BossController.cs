/*
 * Runs a boss fight as a numbered state machine. FixedUpdate starts the bullet-pattern coroutine
 * for the current state whenever the previous run has finished, and checks a 1×1 box around the
 * boss for player bullets. Update watches health. At zero it starts State_Update, which stops the
 * running pattern, destroys the tracked bullets, advances the state and refills health. The
 * patterns share two ring-spawning helpers that record each bullet in live_bullets for later
 * clearing. Nothing fires until ready is set from outside, and state 5 marks the boss beaten.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grief_BossController : EnemyController
{   
    // Bullet Prefabs
    public GameObject bullet1;
    public GameObject bullet2;
    public GameObject bullet3;
    public GameObject bullet4;
    public GameObject bullet5;

    public LayerMask layerMask;

    // Store current coroutine
    // Used to implement spell cards
    private IEnumerator saved_state;

    // Store all live bullets (not destroyed)
    private List<GameObject> live_bullets;

    // Boss state machine stuff

    private int state = 1;
    /// <summary>
    /// False while a pattern runs. Each pattern sets it back at its end, so FixedUpdate starts the
    /// same pattern again until the state changes.
    /// </summary>
    private bool readyToShoot = true;

    // Prevent bullet patterns from overlapping
    private bool between_state;

    // Start is called before the first frame update
    void Start()
    {
        ready = false;
        bossname = "GRIEF";
        live_bullets = new List<GameObject>();
        health = 250;
        maxhealth = 250;
    }

    void FixedUpdate()
    {
        // Oost-burnout coding: when making video game bullet pattern.. just create a state machine
        if (readyToShoot && !between_state && ready)
        {
            // States map to patterns out of numeric order: 1 runs BulletPattern1, 2 runs
            // BulletPattern3, 3 runs BulletPattern4 and 4 runs BulletPattern2. State 5 only sets
            // beaten and starts nothing.
            switch (state)
            {
                case 1:
                    saved_state = BulletPattern1();
                    StartCoroutine(saved_state);
                    break;
                case 4:
                    saved_state = BulletPattern2();
                    StartCoroutine(saved_state);
                    break;
                case 2:
                    saved_state = BulletPattern3();
                    StartCoroutine(saved_state);
                    break;
                case 3:
                    saved_state = BulletPattern4();
                    StartCoroutine(saved_state);
                    break;
                case 5:
                    beaten = true;
                    break;
            }
        }

        // Take damage against player bullet
        Collider2D coll = Physics2D.OverlapBox(gameObject.transform.position, new Vector2(1, 1), 0f, layerMask);

        // OverlapBox returns a single collider, so at most one player bullet is consumed and one
        // health lost per physics step.
        if (ready && coll != null && coll.gameObject.tag == "plr_bullet")
        {
            Destroy(coll.gameObject);
            health--;
            enemyHit.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // If health is 0, then go to next state
        if (health <= 0)
        {
            // StartCoroutine runs State_Update up to its first yield at once, so health is
            // refilled in this same frame and the check does not fire again next frame.
            StartCoroutine(State_Update());
        }
        // Make sure it doesn't go below zero
        if (health < 0)
        {
            health = 0;
        }

        if (healthbar != null)
        {
            // For example, 125 of 250 health gives a fill of 0.5.
            healthbar.fillAmount = (float)health / (float)maxhealth;
        }
    }

    // Spawn circular bullet pattern
    void SpawnBulletRing(float n, float offset, bool usetheta, 
        float addx = 0, float addy = 0, int pattern = 0)
    {
        float center_x = gameObject.transform.position.x + addx;
        float center_y = gameObject.transform.position.y + addy;

        // Bullets are spread evenly over a full turn: with n = 35, each is about 10.3 degrees from
        // the next.
        float delta_theta = 360f / n;

        float curr_theta = offset;

        for (float i = 0; i < n; i++)
        {
            Vector3 spawnpos = new Vector3(center_x, center_y,
                gameObject.transform.position.z);

            Bullet1_Controller bi
                = Instantiate(bullet1, spawnpos,
                Quaternion.identity).GetComponent<Bullet1_Controller>();

            // Sine for x and cosine for y make an angle of 0 point straight up and 90 point right,
            // and every bullet gets speed 1.5.
            bi.moveX = Mathf.Sin(curr_theta * Mathf.PI / 180f) * 1.5f;
            bi.moveY = Mathf.Cos(curr_theta * Mathf.PI / 180f) * 1.5f;

            if (usetheta) { bi.UseTheta(); }

            bi.SetPattern(pattern);

            curr_theta += delta_theta;
            // Every spawned bullet is recorded so a state change or KillBullets can remove it.
            live_bullets.Add(bi.gameObject);
        }
    }

    /// <summary>
    /// Fires the same evenly spaced ring as SpawnBulletRing, but centered exactly on the boss with
    /// a chosen prefab and without the theta or pattern settings.
    /// </summary>
    void SpawnBulletRing_Original(float n, float offset, GameObject bul)
    {
        float center_x = gameObject.transform.position.x;
        float center_y = gameObject.transform.position.y;

        float delta_theta = 360f / n;

        float curr_theta = offset;

        for (float i = 0; i < n; i++)
        {
            Vector3 spawnpos = new Vector3(center_x, center_y,
                gameObject.transform.position.z);

            Bullet1_Controller bi
                = Instantiate(bul, spawnpos,
                Quaternion.identity).GetComponent<Bullet1_Controller>();

            bi.moveX = Mathf.Sin(curr_theta * Mathf.PI / 180f) * 1.5f;
            bi.moveY = Mathf.Cos(curr_theta * Mathf.PI / 180f) * 1.5f;

            curr_theta += delta_theta;
            live_bullets.Add(bi.gameObject);
        }
    }

    /*
     * SPELL CARDS
     */

    IEnumerator State_Update()
    {
        between_state = true;

        // Free memory
        if (saved_state != null)
        {
            // Stopping the saved coroutine ends its spawning. The stopped pattern never resets
            // readyToShoot itself, so this method sets it below.
            StopCoroutine(saved_state);
        }
        foreach (GameObject b in live_bullets){
            Destroy(b);
        }

        // Next state
        state++;
        health = maxhealth;

        // Stop and wait
        between_state = false;
        readyToShoot = true;
        yield return new WaitForSeconds(1);

        yield return null;
    }

    IEnumerator BulletPattern1()
    {
        readyToShoot = false;
        int offset = 0;

        for (int i = 0; i < 3; i++)
        {
            // Three 35-bullet rings 0.7 s apart, each turned 19 degrees from the last and centered
            // 0.25 left and 0.25 below the boss.
            SpawnBulletRing(35, offset, true, -0.25f, -0.25f);
            shootBig.Play();

            offset += 19;
            yield return new WaitForSeconds(0.7f);
        }

        readyToShoot = true;
        yield return null;
    }

    IEnumerator BulletPattern2()
    {
        readyToShoot = false;
        int offset = 0;
        int count = 0;

        // 55 two-bullet rings 0.03 s apart, turned 19 degrees each time, form a spiral.
        for (int i = 0; i < 55; i++)
        {
            SpawnBulletRing(2, offset, true);
            count++;
            // The small-shot sound plays on every third ring, not on every ring.
            if (count == 3) { shootSmall.Play(); count = 0; }
            offset += 19;
            yield return new WaitForSeconds(0.03f);
        }

        SpawnBulletRing_Original(12, 0, bullet2);
        shootBig.Play();
        yield return new WaitForSeconds(0.03f);

        readyToShoot = true;
        yield return null;
    }

    IEnumerator BulletPattern3()
    {
        readyToShoot = false;
        int offset = 0;

        for (int i = 0; i < 55; i++)
        {
            SpawnBulletRing_Original(3, offset, bullet4);
            shootSmall.Play();
            offset += 19;
            yield return new WaitForSeconds(0.03f);
        }

        SpawnBulletRing_Original(12, 0, bullet3);

        shootBig.Play();
        yield return new WaitForSeconds(0.5f);

        SpawnBulletRing_Original(7, 0, bullet2);
        shootBig.Play();
        yield return new WaitForSeconds(0.5f);

        // After 55 steps the offset is 1045 degrees. Sine and cosine repeat every 360, so this
        // last ring starts at 325 degrees.
        SpawnBulletRing_Original(19, offset, bullet3);
        shootBig.Play();

        // There is no wait after the final ring, so the next run can begin on the following
        // physics step.
        readyToShoot = true;
        yield return null;
    }

    IEnumerator BulletPattern4()
    {
        readyToShoot = false;

        float interval = 1.3f;

        for (int i = 0; i < 12; i++)
        {
            float randoffset = Random.Range(-0.2f, 0.2f);
            Bullet1_Controller bo
                = Instantiate(bullet5, new Vector3(i * interval - 8f + randoffset, 
                4.5f + randoffset, gameObject.transform.position.z),
                Quaternion.identity).GetComponent<Bullet1_Controller>();

            bo.moveY = -2.2f;
            live_bullets.Add(bo.gameObject);
            shootSmall.Play();
        }

        // Random.Range with ints excludes its upper bound, so this ring has 14, 15 or 16 bullets.
        SpawnBulletRing_Original(13 + Random.Range(1, 4), 0, bullet1);
        shootBig.Play();
        yield return new WaitForSeconds(1f);

        readyToShoot = true;
        yield return null;
    }

    public override void KillBullets()
    {
        foreach (GameObject b in live_bullets)
        {
            Destroy(b);
        }
    }
}

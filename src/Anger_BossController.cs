/*
 * Runs a three-phase boss that drifts left and right between two world-space markers, fires one
 * bullet-pattern coroutine at a time and loses one health for each player bullet it catches.
 * FixedUpdate picks the pattern for the current state. Each pattern clears readyToShoot when it
 * starts and sets it again when it ends, so a new pattern only starts after the last one finishes.
 * When health reaches zero, Update runs State_Update, which stops the running pattern, destroys
 * the tracked bullets and advances the state; state 4 just marks the boss beaten. Nothing fires or
 * takes damage until ready is set elsewhere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Anger_BossController : EnemyController {

    public GameObject bullet1;
    public GameObject bullet2;
    public LayerMask layerMask;
    public Transform targetl;
    public Transform targetr;

    /// <summary>
    /// Phase number: 1 to 3 select BulletPattern1 to 3, and 4 means beaten.
    /// </summary>
    private int state = 1;

    private bool readyToShoot = true;
    /// <summary>
    /// Handle of the running pattern coroutine, kept so State_Update can stop it mid-pattern.
    /// </summary>
    private IEnumerator saved_state;

    /// <summary>
    /// Every bullet this boss spawned, so a phase change or KillBullets can destroy them; entries
    /// are never removed here.
    /// </summary>
    private List<GameObject> live_bullets;
    private bool between_state;

    private bool move = true;

    private Vector3 startpos;

    private bool movingLeft;

    private int s3_maxhealth = 200;

    private float speed = 1f;

	// Use this for initialization
	void Start () {
        ready = false;
        bossname = "ANGER";
        live_bullets = new List<GameObject>();
        startpos = gameObject.transform.position;
        // Detaching the markers keeps them fixed in the world; as children they would move with
        // the boss and it would never reach them.
        targetr.parent = null;
        targetl.parent = null;
    }
	
	void FixedUpdate () {

        if (readyToShoot && !between_state && ready) {
            switch (state) {
                case 1:
                    saved_state = BulletPattern1();
                    StartCoroutine(saved_state);
                    break;
                case 2:
                    saved_state = BulletPattern2();
                    StartCoroutine(saved_state);
                    break;
                case 3:
                    saved_state = BulletPattern3();
                    StartCoroutine(saved_state);
                    break;
                case 4:
                    beaten = true;
                    break;
            }
        }

        // Checks a 1.5 by 1.5 box around the boss; OverlapBox returns a single collider from
        // layerMask, so at most one health point is lost per physics step.
        Collider2D box_col = Physics2D.OverlapBox(gameObject.transform.position, new Vector2(1.5f, 1.5f), 0f, layerMask);
        if (ready && box_col != null && box_col.gameObject.tag == "plr_bullet") {
            Destroy(box_col.gameObject);
            health -= 1;
            enemyHit.Play();
        }
    }

    /// <summary>
    /// Moves speed units per second toward the current side and flips direction once x reaches or
    /// passes that side's marker, giving a ping-pong path.
    /// </summary>
    void movement() {
        Vector3 tempc = gameObject.transform.position;
        if (movingLeft && gameObject.transform.position.x > targetl.position.x) {
            tempc.x -= (speed * Time.deltaTime);
        } 
        if (!movingLeft && gameObject.transform.position.x < targetr.position.x) {
            tempc.x += (speed * Time.deltaTime);
        }
        gameObject.transform.position = tempc;

        if (gameObject.transform.position.x >= targetr.position.x) {
            movingLeft = true;
        }
        if (gameObject.transform.position.x <= targetl.position.x) {
            movingLeft = false;
        }
    }

    void Update () {
        if (health <= 0) {
            StartCoroutine(State_Update());
        }

        if (move) {
            movement();
        }

        // Once state is 2, the bar is scaled against s3_maxhealth (200), and nothing sets
        // maxhealth back afterwards.
        if (state == 2) {
            maxhealth = s3_maxhealth;
        }

        if (health < 0) {
            health = 0;
        }

        // Example: health 100 of maxhealth 200 fills the bar to 0.5.
        if (healthbar != null) {
            healthbar.fillAmount = (float) health / (float) maxhealth;
        }
    }

    /// <summary>
    /// Fires n bullet2 bullets from the boss, evenly spaced 360/n degrees apart, at speed 1.5. Sin
    /// feeds x and cos feeds y, so 0 degrees points straight up and angles turn clockwise. Example:
    /// n = 12 and offset 0 give directions 0, 30, ..., 330.
    /// </summary>
    void SpawnBulletRing (float n, float offset) {
        float source_x = gameObject.transform.position.x;
        float source_y = gameObject.transform.position.y;

        float incr = 360 / n;
        float ang = offset;

        for (float i = 0f; i < n; i++) {
            Vector3 temp = new Vector3(source_x, source_y, gameObject.transform.position.z);
            Bullet1_Controller obj = Instantiate(bullet2, temp, Quaternion.identity).GetComponent<Bullet1_Controller>();
            obj.moveX = Mathf.Sin(ang * Mathf.PI / 180) * 1.5f;
            obj.moveY = Mathf.Cos(ang * Mathf.PI / 180) * 1.5f;
            ang += incr;
            live_bullets.Add(obj.gameObject);
        }
    }

    /// <summary>
    /// Spawns n orbiting bullet1 bullets on a circle centred at (spawnx, boss y + spawny), each
    /// given its index i as its slot; all of them share one fall speed.
    /// </summary>
    void SpawnBulletCircle (float n, float offset, float spawnx, float radius, int spawny, float rotScale=1.0f, bool userandfall=true, bool rev=false) {
        float source_x = gameObject.transform.position.x;
        float source_y = gameObject.transform.position.y;

        float incr = 360 / n;
        float ang = offset;

        float fall;
        if (userandfall) {
            // The integer overload excludes the upper bound, so fall is -3 or -2.
            fall = Random.Range(-3, -1);
        } else {
            fall = -2;
        }

        for (float i = 0f; i < n; i++) {
            Vector3 temp = new Vector3(source_x, source_y, gameObject.transform.position.z);
            Bullet1_Circ_Controller obj = Instantiate(bullet1, temp, Quaternion.identity).GetComponent<Bullet1_Circ_Controller>();
            obj.SetOrigin(spawnx, source_y + spawny, 0, fall);
            obj.SetValues(radius, i, n, rev, rotScale);
            ang += incr;
            live_bullets.Add(obj.gameObject);
        }
    }

    /// <summary>
    /// Everything before the first yield runs at once inside StartCoroutine, so health is refilled
    /// within the same Update and this does not restart on the next frame.
    /// </summary>
    IEnumerator State_Update() {
        between_state = true;
        
        if (saved_state != null) {
            StopCoroutine(saved_state);
        }

        foreach (GameObject obj in live_bullets) {
            Destroy(obj);
        }

        state += 1;
        health = maxhealth;
        between_state = false;
        readyToShoot = true;
        yield return new WaitForSeconds(1f);
        yield return null;
    }

    IEnumerator BulletPattern1 () {
        readyToShoot = false;

        // Three rings of nine at x -5, -2 and 1; each call picks its own fall speed, so the rings
        // descend at different rates.
        SpawnBulletCircle(9, 0, -5f, 1.7f, 3, 1f, true, false);
        SpawnBulletCircle(9, 0, -2f, 1.7f, 3, 1f, true, false);
        SpawnBulletCircle(9, 0, 1f, 1.7f, 3, 1f, true, false);

        shootBig.Play();
        yield return new WaitForSeconds(3f);

        readyToShoot = true;
        yield return null;
    }

    IEnumerator BulletPattern2 () {
        readyToShoot = false;

        // Three rings of 24, 12 and 8 bullets with shrinking radius, and the second spins the
        // other way. Spin is 50 × rotScale degrees per second, so 20, 25 and 35. The fixed fall of
        // -2 keeps them dropping together.
        SpawnBulletCircle(24, 0, -2.25f, 4f, 6, 0.4f, false, false);
        shootBig.Play();
        yield return new WaitForSeconds(0.5f);
        SpawnBulletCircle(12, 0, -2.25f, 2.75f, 5, 0.5f, false, true);
        shootBig.Play();
        yield return new WaitForSeconds(0.5f);
        SpawnBulletCircle(8, 0, -2.25f, 1.5f, 4, 0.7f, false, false);
        shootBig.Play();
        yield return new WaitForSeconds(4f);

        readyToShoot = true;
        yield return null;
    }

    IEnumerator BulletPattern3 () {
        readyToShoot = false;

        int offset = 0;
        int n = 12;
        // 360/12 + 3 = 33 degrees, so each ring is turned off the line of the previous one.
        int incr = (360 / n) + 3;
        // Sixty two-bullet rings, each a pair firing in opposite directions and turned 33 degrees
        // further, make a spiral over about 3 seconds.
        for (int i = 0; i < n * 5; i ++) {
            SpawnBulletRing(2, offset);
            shootSmall.Play();
            offset += incr;
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(1f);

        offset = 0;
        // Eight full twelve-bullet rings, each turned another 66 degrees, fired 0.2 seconds apart.
        for (int i = 0; i < 8; i ++) {
            SpawnBulletRing(n, offset);
            shootSmall.Play();
            offset += incr * 2;
            yield return new WaitForSeconds(0.2f);
        }

        readyToShoot = true;
        yield return null;
    }

    public override void KillBullets () {
        foreach (GameObject obj in live_bullets) {
            Destroy(obj);
        }
    }
}

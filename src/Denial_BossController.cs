/*
 * Runs a three-phase boss that fires rings of straight-moving bullets from its position and loses
 * one health for each player bullet in its 1 by 1 hit box. Phases 1 and 2 run one pattern
 * coroutine at a time, gated by readyToShoot, and each new pattern starts a little further round
 * than the last. Phase 3 fires directly from FixedUpdate on a timer. When health hits zero,
 * State_Update stops the pattern, destroys tracked bullets, advances the state and refills health;
 * state 4 marks the boss beaten.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Denial_BossController : EnemyController {

    public GameObject bullet1;
    public LayerMask layerMask;
    
    private int state = 1;

    private bool readyToShoot = true;
    private IEnumerator saved_state;

    private List<GameObject> live_bullets;
    private bool between_state;

    /// <summary>
    /// Running angle in degrees, carried across phases: it gains 10 per phase-1 pattern and 35 per
    /// phase-2 pattern.
    /// </summary>
    private float bullet_spawn_1_offset;

    /// <summary>
    /// Applied when entering phase 2, before health is refilled, so phase 2 starts full at 175;
    /// phase 3 keeps this value.
    /// </summary>
    private int s2_maxhealth = 175;

    private float bullet_3_timer;

    private float theta;

	// Use this for initialization
	void Start () {
        ready = false;
        bossname = "DENIAL";
        live_bullets = new List<GameObject>();
    }
	
	void FixedUpdate () {

        if (readyToShoot && !between_state && ready) {
            switch (state) {
              case 1:
                bullet_spawn_1_offset += 10;
                saved_state = SpawnPattern1(bullet_spawn_1_offset);
                StartCoroutine(saved_state);
                break;
              case 2:
                bullet_spawn_1_offset += 35;
                saved_state = SpawnPattern2(bullet_spawn_1_offset);
                StartCoroutine(saved_state);
                break;
              case 3:
                // Phase 3 has no coroutine: every physics step advances theta and the timer, and a
                // ring of 20 fires every 0.25 seconds. The offset wobbles by up to 10 degrees
                // around a slowly growing theta.
                theta += 0.1f;
                bullet_3_timer += Time.deltaTime;
                if (bullet_3_timer >= 0.25f) {
                    bullet_3_timer = 0f;
                    SpawnBulletRing(20, Mathf.Sin(theta) * 10 + theta);
                    shootSmall.Play();
                }
                break;
              case 4:
                beaten = true;
                break;
            }
          }


        Collider2D box_col = Physics2D.OverlapBox(gameObject.transform.position, new Vector2(1f, 1f), 0f, layerMask);
        if (ready && box_col != null && box_col.gameObject.tag == "plr_bullet") {
            Destroy(box_col.gameObject);
            health -= 1;
            enemyHit.Play();
        }
    }

    void Update () {

        if (health <= 0) {
            StartCoroutine(State_Update());
        }

        if (health < 0) {
            health = 0;
        }


        if (healthbar != null) {
            healthbar.fillAmount = (float) health / (float) maxhealth;
        }
    }

    /// <summary>
    /// Fires n bullets 360/n degrees apart at speed 1.5; sin gives x and cos gives y, so 0 degrees
    /// is straight up.
    /// </summary>
    void SpawnBulletRing (float n, float offset) {
        float source_x = gameObject.transform.position.x;
        float source_y = gameObject.transform.position.y;

        float incr = 360 / n;
        float ang = offset;

        for (float i = 0f; i < n; i++) {
            Vector3 temp = new Vector3(source_x, source_y, gameObject.transform.position.z);
            Bullet1_Controller obj = Instantiate(bullet1, temp, Quaternion.identity).GetComponent<Bullet1_Controller>();
            obj.moveX = Mathf.Sin(ang * Mathf.PI / 180) * 1.5f;
            obj.moveY = Mathf.Cos(ang * Mathf.PI / 180) * 1.5f;
            ang += incr;
            live_bullets.Add(obj.gameObject);
        }
    }

    IEnumerator State_Update() {
        between_state = true;

        if (saved_state != null) {
            StopCoroutine(saved_state);
        }

        foreach (GameObject obj in live_bullets) {
            Destroy(obj);
        }
        
        state += 1;
        if (state == 2) {
            maxhealth = s2_maxhealth;
        }
        health = maxhealth;
        between_state = false;
        readyToShoot = true;
        yield return new WaitForSeconds(1f);
        yield return null;
    }

    /// <summary>
    /// Four identical 12-bullet rings 0.15 seconds apart, so the bullets travel in lines of four.
    /// </summary>
    IEnumerator SpawnPattern1 (float offset) {
        readyToShoot = false;
        for (int i = 0; i < 4; i ++) {
            SpawnBulletRing(12, offset);
            shootBig.Play();
            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(0.35f);

        readyToShoot = true;
        yield return null;
    }

    IEnumerator SpawnPattern2 (float offset) {
        readyToShoot = false;
        // Eight 20-bullet rings, each turned 2 degrees back, then eight 16-bullet rings turning 2
        // degrees forward, so the second wave ends at the starting offset.
        for (int i = 0; i < 8; i ++) {
            offset -= 2;
            SpawnBulletRing(20, offset);
            shootSmall.Play();
            yield return new WaitForSeconds(0.075f);
        }

        yield return new WaitForSeconds(0.75f);
        for (int i = 0; i < 8; i ++) {
            offset += 2;
            SpawnBulletRing(16, offset);
            shootSmall.Play();
            yield return new WaitForSeconds(0.075f);
        }

        yield return new WaitForSeconds(0.75f);

        readyToShoot = true;
        yield return null;
    }

    public override void KillBullets () {
        foreach (GameObject obj in live_bullets) {
            Destroy(obj);
        }
    }
}

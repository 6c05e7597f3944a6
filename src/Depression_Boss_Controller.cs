/*
 * Runs a two-phase boss with 225 health that drops rows of bullets and fires rings of three bullet
 * prefabs, losing one health for each player bullet in its 1 by 1 hit box. FixedUpdate starts one
 * pattern coroutine when readyToShoot allows, and each pattern clears that flag while it runs. At
 * zero health, State_Update stops the pattern, destroys tracked bullets, advances the state and
 * refills health; state 3 marks the boss beaten.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Depression_Boss_Controller : EnemyController {

    public GameObject bullet1;
    public GameObject bullet2;
    public GameObject bullet3;
    public LayerMask layerMask;
    
    private int state = 1;

    private bool readyToShoot = true;
    private IEnumerator saved_state;

    private List<GameObject> live_bullets;
    private bool between_state;

	// Use this for initialization
	void Start () {
        ready = false;
        bossname = "DEPRESSION";
        live_bullets = new List<GameObject>();
        // Overrides the 150 defaults from EnemyController for this boss.
        health = 225;
        maxhealth = 225;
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
    /// Works like the other bosses' rings, but the prefab is passed in so patterns can mix bullet
    /// types; 0 degrees is straight up.
    /// </summary>
    void SpawnBulletRing (float n, float offset, GameObject bul) {
        float source_x = gameObject.transform.position.x;
        float source_y = gameObject.transform.position.y;

        float incr = 360 / n;
        float ang = offset;

        for (float i = 0f; i < n; i++) {
            Vector3 temp = new Vector3(source_x, source_y, gameObject.transform.position.z);
            Bullet1_Controller obj = Instantiate(bul, temp, Quaternion.identity).GetComponent<Bullet1_Controller>();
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
        health = maxhealth;
        between_state = false;
        readyToShoot = true;

        yield return new WaitForSeconds(1f);

        yield return null;
    }

    IEnumerator BulletPattern1 () {
        readyToShoot = false;

        float incr = 0.75f;
        // Drops a row of 16 falling bullets across the arena.
        for (int i = 0; i < 16; i ++) {
            float change = Random.Range(-0.2f, 0.2f);
            
            // 8 / 8 is integer 1, so x = 0.75 i - 8 + change, running from -8 to 3.25 before
            // jitter. The one random change shifts both x and y of a bullet by the same amount.
            Vector3 temp = new Vector3((8 / 8 * i) * incr - 8f + change, 3f + change, gameObject.transform.position.z);
            Bullet1_Controller obj = Instantiate(bullet1, temp, Quaternion.identity).GetComponent<Bullet1_Controller>();
            obj.moveY = -2f;
            live_bullets.Add(obj.gameObject);
            shootBig.Play();
        }

        yield return new WaitForSeconds(1f);

        readyToShoot = true;
        yield return null;
    }

    IEnumerator BulletPattern2 () {
        readyToShoot = false;

        // Starts 1.4 units left of the boss with up to 0.3 of jitter; the five falling bullets
        // land 0.8 apart, at -1.4, -0.6, 0.2, 1.0 and 1.8 before jitter.
        float offset = -1.4f + Random.Range(-0.3f, 0.3f);
        float offset_incr = 0.8f;
        for (int i = 0; i < 5; i ++) {
            Vector3 temp = new Vector3(gameObject.transform.position.x + offset, gameObject.transform.position.y, gameObject.transform.position.z);
            Bullet1_Controller obj = Instantiate(bullet1, temp, Quaternion.identity).GetComponent<Bullet1_Controller>();
            shootBig.Play();
            obj.moveY = -2f;
            live_bullets.Add(obj.gameObject);
            offset += offset_incr;
            // The same offset is reused as the ring angle in degrees, so each 15-bullet ring turns
            // by only a couple of degrees.
            SpawnBulletRing(15, offset, bullet2);
            shootSmall.Play();
            yield return new WaitForSeconds(0.1f);
        }

        // Ends the pattern with a closing ring of 23 bullet3 bullets.
        SpawnBulletRing(23, 0, bullet3);
        shootBig.Play();

        yield return new WaitForSeconds(0.5f);

        readyToShoot = true;
        yield return null;
    }

    public override void KillBullets () {
        foreach (GameObject obj in live_bullets) {
            Destroy(obj);
        }
    }
}

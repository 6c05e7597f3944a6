/*
 * Drives the player ship each frame: it moves by input, takes hits from enemy bullets and fires.
 * Movement is normalized so diagonals are no faster, at 4.5 units a second, or 2.5 while Slow is
 * held. A 0.1 box finds an enemy bullet under the ship and destroys it, but health drops only once
 * the 0.25 s damage cooldown has run out. Holding Shoot starts ShootBullet, which spawns a volley
 * and waits 0.1 s before allowing the next one, so the ship fires at most about ten volleys a
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player_Control : MonoBehaviour
{   
    private float speed = 4.5f;

    public GameObject bullet;

    private bool canShoot = true;
    private int power = 1;
    private int health = 50;
    private int maxhealth = 50;
    public Image healthbar;
    public AudioSource hurtsound;
    public AudioSource playerShoot;
    private float damage_cooldown;

    // Update is called once per frame
    void Update()
    {
        // Read player movement
        if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
        {
            float moveX = Input.GetAxisRaw("Horizontal");
            float moveY = Input.GetAxisRaw("Vertical");

            // speed is set below, after this move, so pressing Slow changes movement from the next
            // frame on.
            gameObject.transform.position +=
                (new Vector3(moveX, moveY, 0).normalized) * Time.deltaTime * speed;
        }
        
        // SLOW (funny cheap command)
        if (Input.GetButton("Slow"))
        {
            speed = 2.5f;
        }
        else
        {
            speed = 4.5f;
        }

        // Try not to get two hits a second...
        if (damage_cooldown > 0)
        {
            damage_cooldown -= Time.deltaTime;
        }

        // Take hitbox damage
        Collider2D coll = Physics2D.OverlapBox(gameObject.transform.position, new Vector2(0.1f, 0.1f), 0f);

        if (coll != null && coll.gameObject.tag == "enemy_bullet")
        {
            Destroy(coll.gameObject);
            // The 0.25 s cooldown means at most four hits a second cost health. Bullets that touch
            // during the cooldown still vanish.
            if (damage_cooldown <= 0)
            {
                hurtsound.Play();
                health--;
                damage_cooldown = 0.25f;
            }
        }

        // Spawn player bullet
        if (Input.GetButton("Shoot") && canShoot)
        {
            // Disable auto hold fire
            canShoot = false;
            StartCoroutine(ShootBullet());
        }
        
        // Make sure health doesn't go negative
        if (health < 0)
        {
            health = 0;
        }

        if (healthbar != null)
        {
            healthbar.fillAmount = (float) health / (float) maxhealth;
        }
    }

    IEnumerator ShootBullet()
    {
        // Only power 1 spawns bullets. Any other value still waits 0.1 s and re-enables shooting.
        switch (power)
        {
            case 1:
                // Two shots sit 0.15 either side of the ship and 0.3 ahead, and both are sent
                // straight up at speed 9.
                Bullet1_Controller b1 
                    = Instantiate(bullet, 
                    new Vector3(gameObject.transform.position.x + 0.15f,
                    gameObject.transform.position.y + 0.3f,
                    gameObject.transform.position.z), 
                    Quaternion.identity).GetComponent<Bullet1_Controller>();
                
                Bullet1_Controller b1_2
                    = Instantiate(bullet,
                    new Vector3(gameObject.transform.position.x - 0.15f,
                    gameObject.transform.position.y + 0.3f,
                    gameObject.transform.position.z),
                    Quaternion.identity).GetComponent<Bullet1_Controller>();

                b1.setVelocity(0, 9);
                b1_2.setVelocity(0, 9);
                playerShoot.Play();
                break;
        }

        yield return new WaitForSeconds(0.1f);
        canShoot = true;
        yield return null;
    }

    /// accessors

    public int GetHealth() { return health; }

    /// <summary>
    /// Setting both values keeps the bar full at the new cap; hard mode sets it to 3.
    /// </summary>
    public void SetHealth(int h) { health = h; maxhealth = h; }
}

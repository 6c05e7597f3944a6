/*
 * Moves a bullet around a circle whose centre drifts at a fixed velocity, instead of flying
 * straight. SetOrigin and SetValues must be called after spawning. Update then moves the centre,
 * places the bullet on the circle and destroys it once the whole circle has left the play area.
 */
using UnityEngine;

public class Bullet1_Circ_Controller : Bullet1_Controller {

    private float originX;
    private float originY;

    private float moveOriginX;
    private float moveOriginY;

    private float k;

    private float rad;

    private float rot;

    private float n;

    private float rotscale = 1f;

    private bool reverse;

    private float timer;

	// Use this for initialization
	void Start () {
        rot = 0;
	}

    public void SetOrigin (float x, float y, float mx, float my) {
        originX = x;
        originY = y;
        moveOriginX = mx;
        moveOriginY = my;
    }

    // Update is called once per frame
    public void Update () {
        UpdateOrigin();
        UpdatePosition();
        if (originY + rad < -5f || originX - rad > 3.5 || originX + rad < -7.5) {
            Destroy(gameObject);
        }
    }

    public void UpdateOrigin () {
        originX += moveOriginX * Time.deltaTime;
        originY += moveOriginY * Time.deltaTime;
    }

    public void UpdatePosition () {
        if (reverse) {
            // The circle turns 50 degrees per second, scaled by rotscale in the angle below.
            rot -= 50f * Time.deltaTime;
        } else {
            rot += 50f * Time.deltaTime;
        }

        Vector3 pos = new Vector3();
        // Slot k of n starts at k × 360/n degrees, with 0 pointing right. Example: k = 3 and n =
        // 12 start at 90 degrees, straight above the centre.
        pos.x = originX + rad * Mathf.Cos(k * (360f/n) * Mathf.PI / 180f + (rot * Mathf.PI / 180f * rotscale));
        pos.y = originY + rad * Mathf.Sin(k * (360f/n) * Mathf.PI / 180f + (rot * Mathf.PI / 180f * rotscale));

        gameObject.transform.position = pos;
    }

    public void SetValues (float rad, float k, float n, bool reverse=false, float rotscale=1.0f) {
        this.rad = rad;
        this.k = k;
        this.n = n;
        this.reverse = reverse;
        this.rotscale = rotscale;
    }
}

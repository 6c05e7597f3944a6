/*
 * Moves a bullet by a per-second velocity, optionally looping, and destroys it once it leaves the
 * play area of x -7.5 to 3.5 and y -5 to 5.
 */
using UnityEngine;

public class Bullet1_Controller : MonoBehaviour {

    public float moveX;
    public float moveY;

    public float theta;
    public bool useTheta = false;

    public int pattern;
	
	// Update is called once per frame
	public void Update () {
        DoUpdate();
    }

    public void setVelocity (float x, float y) {
        moveX = x;
        moveY = y;
    }

    public void DoUpdate () {
        if (!useTheta) {
            gameObject.transform.position += new Vector3(moveX, moveY, 0) * Time.deltaTime;
        } else {
            // theta grows 1 radian per second, so the added unit vector loops the path about every
            // 6.3 seconds on top of the drift.
            theta += 1f * Time.deltaTime;
            gameObject.transform.position += new Vector3(moveX + Mathf.Cos(theta), moveY + Mathf.Sin(theta), 0) * Time.deltaTime;
        }

        if (gameObject.transform.position.y > 5 || gameObject.transform.position.y < -5 || gameObject.transform.position.x > 3.5 || gameObject.transform.position.x < -7.5) {
            Destroy(gameObject);
        }
    }

    public void UseTheta() {
        useTheta = true;
    }

    public void SetPattern(int p) {
        pattern = p;
    }
}

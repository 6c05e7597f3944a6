using UnityEngine;

public class HandRotationController : MonoBehaviour
{
    private float theta;
    private float speed = 60f;
    public bool reverse;

    // Update is called once per frame
    void Update()
    {
        // The spin rate follows cos(theta), so the hand swings back and forth. reverse mirrors the
        // direction. The turn is scaled by deltaTime; speed 60 keeps the swing it had at 60 frames a
        // second.
        theta += 0.7f * Time.deltaTime;

        if (!reverse)
        {
            gameObject.transform
            .Rotate(0, 0, Mathf.Cos(theta) / 4f * speed * Time.deltaTime);
        } else
        {
            gameObject.transform
            .Rotate(0, 0, -Mathf.Cos(theta) / 4f * speed * Time.deltaTime);
        }
    }
}

/*
 * Shared state for bosses: health, phase flags, health bar, name and sounds. KillBullets does
 * nothing unless a boss overrides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour
{
    public int health = 150;
    public int maxhealth = 150;

    public bool beaten;

    public bool ready;

    public Image healthbar;

    public string bossname;

    public AudioSource enemyHit;
    public AudioSource shootBig;
    public AudioSource shootSmall;

    public virtual void KillBullets () {}
}

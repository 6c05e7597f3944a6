using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the menu, the boss order (denial, anger, depression, grief, acceptance), the loss screen
/// and the reset.
/// </summary>
public class SceneManager : MonoBehaviour
{
    // Object prefabs
    public GameObject boss_denial;
    public GameObject boss_anger;
    public GameObject boss_depression;
    public GameObject boss_greif;
    public GameObject player_prefab;

    public GameObject acceptance;

    public GameObject menuDisplay;
    public GameObject endtext;
    public GameObject losstext;

    // Externally loaded
    public Image hbar;
    public Image plr_hbar;
    public Text namedisplay;

    public AudioSource textsound;
    public AudioSource music;
    public AudioSource bossmusic;

    public AudioSource plrHurtSound;
    public AudioSource beatEnemy;
    public AudioSource playerShoot;
    public AudioSource enemyHit;
    public AudioSource enemyShootBig;
    public AudioSource enemyShootSmall;

    // Class variables
    private DialogueDisplayer textout;
    private EnemyController currBoss;
    private Player_Control player;

    // The pending end-of-game reset, stopped by a loss
    private IEnumerator reset;

    private bool inbattle = false;
    private bool ingame = false;
    private bool startgame = false;

    private bool musicPlaying = false;

    private bool hardmode = false;

    private int bossnum = 0;

    // Boss float speed
    private float speed = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
        textout = new DialogueDisplayer(null, namedisplay, false, textsound);
    }

    // Update is called once per frame
    void Update()
    {
        // Switch in new boss on defeat of current

        if (currBoss != null && currBoss.beaten && inbattle)
        {
            // inbattle is cleared first so the beaten check fires once. SwitchBoss sets it again
            // once the next boss is ready.
            inbattle = false;
            StartCoroutine(SwitchBoss());
        }

        // Start game

        if (!ingame && startgame)
        {
            // ingame is set at the end of this block, so the player is spawned only once per run.
            player = Instantiate(player_prefab).GetComponent<Player_Control>();
            player.hurtsound = plrHurtSound;
            player.healthbar = plr_hbar;
            player.playerShoot = playerShoot;
            StartCoroutine(SwitchBoss());

            if (hardmode) { player.SetHealth(3); }

            ingame = true;
        }

        if (!ingame && !startgame)
        {
            // SHOOT BUTTON to start
            if (Input.GetButtonDown("Shoot"))
            {
                startgame = true;
                menuDisplay.SetActive(false);
            } else if (Input.GetButtonDown("Q"))
            {
                startgame = true;
                menuDisplay.SetActive(false);
                hardmode = true;
            }
        }

        if (player != null && player.GetHealth() <= 0)
        {
            // Loss destroys the player before its first yield, so from the next frame player is
            // null and Loss isn't started again.
            StartCoroutine(Loss());
        }
        
        // Custom easter egg
        if (Input.GetButton("Esc") && Input.GetButton("Nine"))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// bossnum picks the boss and only increments after the boss has descended and been made ready.
    /// </summary>
    IEnumerator SwitchBoss()
    {
        if (currBoss != null)
        {
            Destroy(currBoss.gameObject);
            beatEnemy.Play();
        }


        // Start above frame
        Vector3 spawnpos = new Vector3(-2, 6, gameObject.transform.position.z);

        // Switch in new boss
        switch (bossnum)
        {

            case 0:
                currBoss 
                    = Instantiate(boss_denial, spawnpos, 
                    Quaternion.identity).GetComponent<EnemyController>();
                break;

            case 1:
                currBoss
                    = Instantiate(boss_anger, spawnpos,
                    Quaternion.identity).GetComponent<EnemyController>();
                break;

            case 2:
                currBoss
                    = Instantiate(boss_depression, spawnpos,
                    Quaternion.identity).GetComponent<EnemyController>();
                break;

            case 3:
                currBoss
                    = Instantiate(boss_greif, spawnpos,
                    Quaternion.identity).GetComponent<EnemyController>();
                break;

            case 4:
                currBoss
                    = Instantiate(acceptance, spawnpos,
                    Quaternion.identity).GetComponent<EnemyController>();

                // Acceptance also schedules the end-of-game reset 10 s from now.
                reset = ResetGame();
                StartCoroutine(reset);
                break;

        }

        yield return new WaitForSeconds(0.4f);

        StartCoroutine(DisplayName());

        // Insert healthbar
        currBoss.healthbar = hbar;

        // Slow move down
        while (currBoss.gameObject.transform.position.y > 3.3)
        {
            Vector3 f_pos = currBoss.gameObject.transform.position;
            f_pos.y -= speed * Time.deltaTime;
            currBoss.gameObject.transform.position = f_pos;
            // Each step waits about one frame. Scaling by deltaTime keeps the descent at speed
            // units per second.
            yield return new WaitForSeconds(0.001f);
        }

        yield return new WaitForSeconds(0.5f);

        // Attach audio
        currBoss.enemyHit = enemyHit;
        currBoss.shootBig = enemyShootBig;
        currBoss.shootSmall = enemyShootSmall;

        // Start battle
        currBoss.ready = true;
        inbattle = true;
        bossnum++;

        yield return null;
    }

    IEnumerator DisplayName()
    {
        // Not enough time for music to play so force restart
        // I know this will cause the music to cut ASAP lol
        if (currBoss.bossname == "GRIEF" || currBoss.bossname == "ACCEPTANCE")
        {
            // Music is stopped so the GRIEF track or the ending can start fresh.
            music.Stop();
            bossmusic.Stop();
            musicPlaying = false;
        }

        StartCoroutine(textout.DisplayDialogue(currBoss.bossname, "#"));

        while (!textout.finished)
        {
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(1);
        // The ACCEPTANCE name stays on screen with the end text.
        if (currBoss.bossname != "ACCEPTANCE") { namedisplay.text = ""; }

        // Don't start playing music on Griev
        if (currBoss.bossname != "GRIEF" && currBoss.bossname != "ACCEPTANCE" && (!musicPlaying))
        {
            music.Play();
            musicPlaying = true;
        } else if (currBoss.bossname == "GRIEF" && !musicPlaying)
        {
            bossmusic.Play();
        } else if (currBoss.bossname == "ACCEPTANCE")
        {
            endtext.SetActive(true);
        }

        yield return null;
    }

    // End the game
    IEnumerator ResetGame()
    {
        // Leave enough time for player to kill acceptance

        yield return new WaitForSeconds(10);

        hardmode = false;
        namedisplay.text = "";
        bossnum = 0;
        endtext.SetActive(false);
        
        // ingame stays true for 2 more seconds, so the menu ignores Shoot and Q until then.
        // ACCEPTANCE may have been beaten, and so destroyed, already.
        if (currBoss != null) { Destroy(currBoss.gameObject); }
        Destroy(player.gameObject);

        inbattle = false;
        startgame = false;
        menuDisplay.SetActive(true);
        musicPlaying = false;

        yield return new WaitForSeconds(2);

        ingame = false;
        yield return null;
    }

    IEnumerator Loss()
    {
        // A loss at ACCEPTANCE ends the game, so its reset must not fire in the next one.
        if (reset != null) { StopCoroutine(reset); }
        music.Stop();
        bossmusic.Stop();
        // Bullets are separate objects, so they are cleared before the boss is destroyed.
        currBoss.KillBullets();

        losstext.SetActive(true);

        namedisplay.text = "";
        bossnum = 0;
        endtext.SetActive(false);

        Destroy(currBoss.gameObject);
        Destroy(player.gameObject);
        yield return new WaitForSeconds(4);

        hardmode = false;
        musicPlaying = false;
        inbattle = false;
        startgame = false;
        menuDisplay.SetActive(true);
        losstext.SetActive(false);

        ingame = false;
        yield return null;
    }
}

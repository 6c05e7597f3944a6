using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The scene that Unity would load, built in code: the object with SceneManager wired to its
/// prefabs, UI and sounds. Prefabs sit under an inactive holder, so only their clones run.
/// </summary>
public class GameScene
{
    private const int PlayerBulletLayer = 8;

    public readonly SceneManager manager;

    public GameScene()
    {
        Engine.Reset();
        Transform prefabs = new GameObject("prefabs").transform;
        prefabs.gameObject.SetActive(false);

        GameObject playerBullet = Bullet<Bullet1_Controller>(prefabs, "plr_bullet");
        playerBullet.layer = PlayerBulletLayer;
        GameObject enemyBullet = Bullet<Bullet1_Controller>(prefabs, "enemy_bullet");
        GameObject orbitBullet = Bullet<Bullet1_Circ_Controller>(prefabs, "enemy_bullet");

        manager = new GameObject("scene_manager").AddComponent<SceneManager>();

        var denial = Prefab<Denial_BossController>(prefabs, "boss_denial");
        denial.bullet1 = enemyBullet;
        denial.layerMask = 1 << PlayerBulletLayer;
        manager.boss_denial = denial.gameObject;

        var anger = Prefab<Anger_BossController>(prefabs, "boss_anger");
        anger.bullet1 = orbitBullet;
        anger.bullet2 = enemyBullet;
        anger.layerMask = 1 << PlayerBulletLayer;
        anger.targetl = Child(anger.transform, "targetl", -3);
        anger.targetr = Child(anger.transform, "targetr", 3);
        manager.boss_anger = anger.gameObject;

        var depression = Prefab<Depression_Boss_Controller>(prefabs, "boss_depression");
        depression.bullet1 = depression.bullet2 = depression.bullet3 = enemyBullet;
        depression.layerMask = 1 << PlayerBulletLayer;
        manager.boss_depression = depression.gameObject;

        var grief = Prefab<Grief_BossController>(prefabs, "boss_greif");
        grief.bullet1 = grief.bullet2 = grief.bullet3 = grief.bullet4 = grief.bullet5 = enemyBullet;
        grief.layerMask = 1 << PlayerBulletLayer;
        Child(grief.transform, "hand_left", -1.5f).gameObject.AddComponent<HandRotationController>();
        Child(grief.transform, "hand_right", 1.5f).gameObject.AddComponent<HandRotationController>().reverse = true;
        manager.boss_greif = grief.gameObject;

        var acceptance = Prefab<EnemyController>(prefabs, "acceptance");
        acceptance.bossname = "ACCEPTANCE";
        manager.acceptance = acceptance.gameObject;

        // The player has no collider: its own overlap test would find it.
        var player = Prefab<Player_Control>(prefabs, "player");
        player.transform.position = new Vector3(-2, -3.5f, 0);
        player.bullet = playerBullet;
        manager.player_prefab = player.gameObject;

        manager.menuDisplay = new GameObject("menu");
        manager.endtext = new GameObject("endtext");
        manager.endtext.SetActive(false);
        manager.losstext = new GameObject("losstext");
        manager.losstext.SetActive(false);
        manager.hbar = new GameObject("boss_healthbar").AddComponent<Image>();
        manager.plr_hbar = new GameObject("player_healthbar").AddComponent<Image>();
        manager.namedisplay = new GameObject("namedisplay").AddComponent<Text>();
        manager.namedisplay.font = new Font { material = new Material { mainTexture = new Texture() } };
        manager.namedisplay.gameObject.AddComponent<FontFilter>();
        manager.namedisplay.gameObject.AddComponent<NicerOutline>();
        foreach (FieldInfo field in typeof(SceneManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
        {
            field.SetValue(manager, new GameObject(field.Name).AddComponent<AudioSource>());
        }
    }

    /// <summary>
    /// Runs the frame loop at 60 frames to a second of game time; false once the game has quit.
    /// </summary>
    public bool Run(float seconds)
    {
        for (int i = 0; i < System.Math.Round(seconds * 60); i++)
        {
            if (!Engine.Frame(1f / 60)) return false;
        }
        return true;
    }

    public EnemyController Boss => Object.FindObjectsOfType<EnemyController>().FirstOrDefault();

    public Player_Control Player => Object.FindObjectsOfType<Player_Control>().FirstOrDefault();

    public int Bullets(string tag) => Object.FindObjectsOfType<Bullet1_Controller>().Count(b => b.gameObject.tag == tag);

    private static T Prefab<T>(Transform holder, string name) where T : Component, new()
    {
        var prefab = new GameObject(name);
        prefab.transform.parent = holder;
        return prefab.AddComponent<T>();
    }

    private static GameObject Bullet<T>(Transform holder, string tag) where T : Component, new()
    {
        GameObject bullet = Prefab<T>(holder, tag).gameObject;
        bullet.tag = tag;
        bullet.AddComponent<Collider2D>();
        return bullet;
    }

    private static Transform Child(Transform parent, string name, float x)
    {
        Transform child = new GameObject(name).transform;
        child.parent = parent;
        child.position = parent.position + new Vector3(x, 0, 0);
        return child;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in keeps one live scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game's scripts through the scene that the start program builds.
/// </summary>
public class GameTests
{
    private const float Frame = 1f / 60;

    private readonly GameScene scene = new GameScene();
    private readonly SceneManager m;

    public GameTests() { m = scene.manager; }

    // Runs frames until done() holds, for at most the given game time.
    private static bool Until(Func<bool> done, float seconds, Action eachFrame = null)
    {
        for (float end = Time.time + seconds; Time.time < end; Engine.Frame(Frame))
        {
            if (done()) return true;
            eachFrame?.Invoke();
        }
        return done();
    }

    // Presses a button in the menu, then lets the player spawn.
    private void StartGame(string button)
    {
        scene.Run(0.1f);
        Input.Hold(0, 0, button);
        scene.Run(Frame);
        Input.Hold(0, 0);
        scene.Run(Frame);
    }

    private void FollowBossAndShoot()
    {
        float dx = scene.Boss.transform.position.x - scene.Player.transform.position.x;
        Input.Hold(Math.Abs(dx) < 0.1f ? 0 : Math.Sign(dx), 0, "Shoot");
    }

    /// <summary>
    /// Shoots the current boss from under it until it is beaten; each phase its health is set to 1 so
    /// that one shot ends it. Gives its name and, just after each refill, its health, bar and the
    /// enemy bullets left.
    /// </summary>
    private (string name, List<(int health, float bar, int bullets)> refills) BeatBoss()
    {
        EnemyController boss = scene.Boss;
        Assert.True(Until(() => boss.ready, 10));
        Assert.True(Until(() => boss.health < boss.maxhealth, 5, FollowBossAndShoot));
        var refills = new List<(int, float, int)>();
        while (!boss.beaten)
        {
            boss.health = 1;
            Assert.True(Until(() => boss.health != 1, 5, FollowBossAndShoot));
            refills.Add((boss.health, m.hbar.fillAmount, scene.Bullets("enemy_bullet")));
            Until(() => boss.beaten, 0.1f, FollowBossAndShoot);
        }
        Assert.True(Until(() => scene.Boss != boss, 1));
        return (boss.bossname, refills);
    }

    // Starts a normal game and beats the four bosses; gives the time ACCEPTANCE came.
    private float ReachAcceptance()
    {
        StartGame("Shoot");
        for (int i = 0; i < 4; i++) BeatBoss();
        Input.Hold(0, 0);
        return Time.time;
    }

    private GameObject EnemyBulletOnPlayer() =>
        Object.Instantiate(m.boss_denial.GetComponent<Denial_BossController>().bullet1, scene.Player.transform.position, Quaternion.identity);

    private Bullet1_Controller Spawn(GameObject prefab, float x, float y) =>
        Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity).GetComponent<Bullet1_Controller>();

    [Fact]
    public void ShootInTheMenuStartsANormalGameAtDenial()
    {
        scene.Run(0.5f);
        Assert.True(m.menuDisplay.activeSelf);
        Assert.Null(scene.Player);

        StartGame("Shoot");
        Assert.False(m.menuDisplay.activeSelf);
        Assert.Equal(50, scene.Player.GetHealth());
        EnemyController boss = scene.Boss;
        var shown = new List<string>();
        Assert.True(Until(() => boss.ready, 10, () => { if (shown.LastOrDefault() != m.namedisplay.text) shown.Add(m.namedisplay.text); }));
        Assert.Equal(new[] { "", "D", "DE", "DEN", "DENI", "DENIA", "DENIAL", "" }, shown);
        Assert.InRange(boss.transform.position.y, 3.25f, 3.3f);
        Assert.True(m.music.isPlaying);
        Assert.True(Until(() => scene.Bullets("enemy_bullet") > 0, 1));
    }

    [Fact]
    public void QInTheMenuStartsAHardGame()
    {
        StartGame("Q");
        Assert.False(m.menuDisplay.activeSelf);
        Assert.Equal(3, scene.Player.GetHealth());
        Assert.Equal(1f, m.plr_hbar.fillAmount);
    }

    [Fact]
    public void EachBossGoesThroughItsPhasesAndTheNextComesInOrder()
    {
        var expected = new (string, (int, float)[])[]
        {
            ("DENIAL", new[] { (175, 1f), (175, 1f), (175, 1f) }),
            // Anger's phase 2 refills to 150 while its bar counts against 200.
            ("ANGER", new[] { (150, 0.75f), (200, 1f), (200, 1f) }),
            ("DEPRESSION", new[] { (225, 1f), (225, 1f) }),
            ("GRIEF", new[] { (250, 1f), (250, 1f), (250, 1f), (250, 1f) }),
        };
        StartGame("Shoot");
        foreach (var (name, refills) in expected)
        {
            var beaten = BeatBoss();
            Assert.Equal(name, beaten.name);
            Assert.Equal(refills, beaten.refills.Select(r => (r.health, r.bar)));
            Assert.All(beaten.refills, r => Assert.Equal(0, r.bullets));
        }
        Assert.Equal("ACCEPTANCE", scene.Boss.bossname);
    }

    [Fact]
    public void AcceptanceEndsTheGameAndTheMenuComesBackForANewGame()
    {
        float came = ReachAcceptance();
        Assert.Equal("ACCEPTANCE", scene.Boss.bossname);

        Assert.True(Until(() => m.endtext.activeSelf, 9));
        Assert.Equal("ACCEPTANCE", m.namedisplay.text);
        Assert.False(m.music.isPlaying || m.bossmusic.isPlaying);
        scene.Run(came + 9.9f - Time.time);
        Assert.False(m.menuDisplay.activeSelf);
        Assert.True(Until(() => m.menuDisplay.activeSelf, 0.2f));
        Assert.Equal("", m.namedisplay.text);
        Assert.False(m.endtext.activeSelf);
        Assert.Null(scene.Boss);
        Assert.Null(scene.Player);

        // Shoot is taken again only from 12 s after ACCEPTANCE came.
        StartGame("Shoot");
        Assert.True(m.menuDisplay.activeSelf);
        scene.Run(came + 12.1f - Time.time);
        StartGame("Shoot");
        Assert.False(m.menuDisplay.activeSelf);
        Assert.True(Until(() => scene.Boss.bossname == "DENIAL", 1));
    }

    [Fact]
    public void LossShowsTheLossTextClearsTheFieldAndTheMenuComesBack()
    {
        StartGame("Shoot");
        Assert.True(Until(() => scene.Bullets("enemy_bullet") > 0, 10));
        Player_Control player = scene.Player;
        EnemyController boss = scene.Boss;
        player.SetHealth(1);
        EnemyBulletOnPlayer();

        Assert.True(Until(() => m.losstext.activeSelf, 0.1f));
        Assert.Equal(0, player.GetHealth());
        Assert.Equal(0, scene.Bullets("enemy_bullet"));
        Assert.True(boss == null);
        Assert.True(player == null);
        Assert.False(m.music.isPlaying);
        scene.Run(3.9f);
        Assert.False(m.menuDisplay.activeSelf);
        Assert.True(Until(() => m.menuDisplay.activeSelf, 0.2f));
        Assert.False(m.losstext.activeSelf);
    }

    [Fact]
    public void LossAtAcceptanceCancelsItsResetSoTheNextGamePlaysOn()
    {
        float came = ReachAcceptance();
        Assert.True(Until(() => scene.Boss.ready, 5));
        scene.Player.SetHealth(1);
        EnemyBulletOnPlayer();
        Assert.True(Until(() => m.menuDisplay.activeSelf, 4.2f));

        StartGame("Shoot");
        scene.Run(came + 10.5f - Time.time);
        Assert.False(m.menuDisplay.activeSelf);
        Assert.NotNull(scene.Player);
        Assert.Equal("DENIAL", scene.Boss.bossname);
    }

    [Fact]
    public void PlayerMovementIsNormalisedAndSlowSlowsIt()
    {
        StartGame("Shoot");
        Transform player = scene.Player.transform;
        Vector3 start = player.position;
        Input.Hold(1, 1);
        scene.Run(0.5f);
        Vector3 moved = player.position - start;
        Assert.InRange(Math.Sqrt(moved.x * moved.x + moved.y * moved.y), 2.2, 2.3);

        Input.Hold(1, 0, "Slow");
        scene.Run(Frame);
        start = player.position;
        scene.Run(0.5f);
        Assert.InRange(player.position.x - start.x, 1.2, 1.3);
    }

    [Fact]
    public void ShootFiresTwoBulletsUpwardAtMostEveryTenthOfASecond()
    {
        StartGame("Shoot");
        Input.Hold(0, 0, "Shoot");
        scene.Run(Frame);
        Bullet1_Controller[] pair = Object.FindObjectsOfType<Bullet1_Controller>();
        Assert.Equal(new[] { -2.15f, -1.85f }, pair.Select(b => b.transform.position.x).OrderBy(x => x));
        scene.Run(0.5f);
        Assert.All(pair, b => Assert.InRange(b.transform.position.y, -3.2f + 4.4f, -3.2f + 4.6f));
        int shots = m.playerShoot.timesPlayed;
        Assert.InRange(shots, 4, 6);
        Assert.Equal(2 * shots, scene.Bullets("plr_bullet"));
    }

    [Fact]
    public void EnemyBulletIsRemovedAndCostsOneHealthAtMostEveryQuarterSecond()
    {
        StartGame("Shoot");
        Player_Control player = scene.Player;
        GameObject first = EnemyBulletOnPlayer();
        scene.Run(Frame);
        Assert.True(first == null);
        Assert.Equal(49, player.GetHealth());
        Assert.Equal(49f / 50, m.plr_hbar.fillAmount);

        GameObject second = EnemyBulletOnPlayer();
        scene.Run(Frame);
        Assert.True(second == null);
        Assert.Equal(49, player.GetHealth());

        scene.Run(0.25f);
        EnemyBulletOnPlayer();
        scene.Run(Frame);
        Assert.Equal(48, player.GetHealth());
        Assert.Equal(2, m.plrHurtSound.timesPlayed);
    }

    [Fact]
    public void StraightBulletMovesByItsVelocityBendsWithThetaAndGoesOutsideThePlayArea()
    {
        GameObject prefab = m.boss_denial.GetComponent<Denial_BossController>().bullet1;
        Bullet1_Controller straight = Spawn(prefab, 0, 0);
        straight.setVelocity(1, 2);
        Bullet1_Controller bent = Spawn(prefab, 0, 0);
        bent.UseTheta();
        scene.Run(1f);
        Assert.InRange(straight.transform.position.x, 0.98f, 1.02f);
        Assert.InRange(straight.transform.position.y, 1.98f, 2.02f);
        // Turning 1 radian a second at unit speed: (sin 1, 1 - cos 1) after a second.
        Assert.InRange(bent.transform.position.x, 0.82f, 0.86f);
        Assert.InRange(bent.transform.position.y, 0.44f, 0.48f);

        var leaving = new List<Bullet1_Controller> { Spawn(prefab, 3.4f, 0), Spawn(prefab, -7.4f, 0), Spawn(prefab, 0, 4.9f), Spawn(prefab, 0, -4.9f) };
        leaving[0].setVelocity(1, 0);
        leaving[1].setVelocity(-1, 0);
        leaving[2].setVelocity(0, 1);
        leaving[3].setVelocity(0, -1);
        scene.Run(0.05f);
        Assert.All(leaving, b => Assert.True(b != null));
        scene.Run(0.1f);
        Assert.All(leaving, b => Assert.True(b == null));
    }

    [Fact]
    public void OrbitingBulletKeepsItsSlotAroundADriftingCentreAndGoesOnceTheCircleIsOut()
    {
        var orbit = (Bullet1_Circ_Controller)Spawn(m.boss_anger.GetComponent<Anger_BossController>().bullet1, 0, 0);
        orbit.SetOrigin(-2, 0, 0, -1);
        orbit.SetValues(1, 1, 4);
        scene.Run(1f);
        // The centre has fallen to (-2, -1); slot 1 of 4 sits at 90 degrees, turned 50 degrees a second.
        Assert.InRange(orbit.transform.position.x, -2 + Mathf.Cos(140 * Mathf.PI / 180) - 0.02f, -2 + Mathf.Cos(140 * Mathf.PI / 180) + 0.02f);
        Assert.InRange(orbit.transform.position.y, -1 + Mathf.Sin(140 * Mathf.PI / 180) - 0.02f, -1 + Mathf.Sin(140 * Mathf.PI / 180) + 0.02f);

        scene.Run(4.5f);
        Assert.True(orbit != null);
        Assert.True(orbit.transform.position.y < -5);
        scene.Run(0.6f);
        Assert.True(orbit == null);
    }

    [Fact]
    public void AngerPatrolsBetweenItsTargetsWhichStayPut()
    {
        var anger = Object.Instantiate(m.boss_anger, new Vector3(-2, 3.3f, 0), Quaternion.identity).GetComponent<Anger_BossController>();
        scene.Run(1f);
        Assert.InRange(anger.transform.position.x, -1.02f, -0.98f);
        scene.Run(2.5f);
        // It reached targetr at x = 1 after 3 s and turned back.
        Assert.InRange(anger.transform.position.x, 0.45f, 0.55f);
        Assert.Equal(-5f, anger.targetl.position.x);
        Assert.Equal(1f, anger.targetr.position.x);
    }

    [Fact]
    public void NameDisplayTypesOneCharacterAStepWithPausesLineBreaksAndSound()
    {
        var typer = new DialogueDisplayer(null, m.namedisplay, false, m.textsound);
        typer.SetSpeed(0.1f);
        var appeared = new List<float> { Time.time };
        m.StartCoroutine(typer.DisplayDialogue("a,b.c!\"d."));
        Assert.Equal("a", m.namedisplay.text);
        Assert.True(Until(() => typer.finished, 5, () => { if (m.namedisplay.text.Length == appeared.Count + 1) appeared.Add(Time.time); }));
        appeared.Add(Time.time);
        Assert.Equal("a,b.c!\"d.", m.namedisplay.text);
        // Pause beyond the 0.1 s step after each character: after , and after . but not before a
        // closing quote nor on the last character.
        float[] pauses = { 0, 0.2f, 0, 0.33f, 0, 0, 0, 0, 0 };
        for (int i = 0; i < pauses.Length; i++)
        {
            Assert.InRange(appeared[i + 1] - appeared[i] - 0.1f, pauses[i] - 0.04f, pauses[i] + 0.04f);
        }

        // The name "#" counts toward the first line; the sound plays on every second character but
        // the full stop.
        typer.SetMaxCharsPerLine(5);
        typer.SetSoundSkip(1);
        int played = m.textsound.timesPlayed;
        m.StartCoroutine(typer.DisplayDialogue("ab cd ef."));
        Assert.True(Until(() => typer.finished, 5));
        Assert.Equal("ab cd \nef.", m.namedisplay.text);
        Assert.Equal(4, m.textsound.timesPlayed - played);
    }

    [Fact]
    public void NicerOutlineDrawsEightShiftedCopiesUnderEachVertex()
    {
        Text text = m.namedisplay;
        var outline = text.GetComponent<NicerOutline>();
        text.text = "A";
        List<UIVertex> mesh = text.mesh;
        Assert.Equal(9 * 6, mesh.Count);
        (int x, int y)[] shifts = { (1, -1), (1, 1), (-1, -1), (-1, 1), (1, 0), (-1, 0), (0, -1), (0, 1), (0, 0) };
        for (int copy = 0; copy < 9; copy++)
        {
            for (int v = 0; v < 6; v++)
            {
                Vector3 original = mesh[8 * 6 + v].position;
                UIVertex vertex = mesh[copy * 6 + v];
                Assert.Equal(original.x + shifts[copy].x, vertex.position.x);
                Assert.Equal(original.y + shifts[copy].y, vertex.position.y);
                Assert.Equal(copy == 8 ? 255 : 128, vertex.color.a);
            }
        }

        // The outline's alpha is scaled by the vertex's while useGraphicAlpha holds.
        foreach (var (useGraphicAlpha, alpha) in new[] { (true, 25), (false, 128) })
        {
            outline.useGraphicAlpha = useGraphicAlpha;
            var helper = new VertexHelper();
            helper.AddUIVertexTriangleStream(new List<UIVertex> { new UIVertex { color = new Color32(255, 255, 255, 51) } });
            outline.ModifyMesh(helper);
            var result = new List<UIVertex>();
            helper.GetUIVertexStream(result);
            Assert.Equal(alpha, result[0].color.a);
        }

        outline.effectDistance = new Vector2(700, -900);
        Assert.True(outline.effectDistance == new Vector2(600, -600));
        Assert.Equal(text.mesh[8 * 6].position.x + 600, text.mesh[0].position.x);
    }

    [Fact]
    public void FontFilterSetsPointFilteringAndHandsSwingBackAndForthBothWays()
    {
        Texture texture = m.namedisplay.font.material.mainTexture;
        Assert.Equal(FilterMode.Bilinear, texture.filterMode);
        scene.Run(Frame);
        Assert.Equal(FilterMode.Point, texture.filterMode);

        Object.Instantiate(m.boss_greif);
        HandRotationController[] hands = Object.FindObjectsOfType<HandRotationController>();
        Transform hand = hands.Single(h => !h.reverse).transform, reversed = hands.Single(h => h.reverse).transform;
        // The swing's far end comes when theta reaches pi / 2, after about 2.24 s.
        scene.Run(2.24f);
        Assert.InRange(hand.eulerAngles.z, 20, 23);
        Assert.Equal(-hand.eulerAngles.z, reversed.eulerAngles.z, 3);
        scene.Run(2.25f);
        Assert.InRange(hand.eulerAngles.z, -1, 1);
    }

    [Fact]
    public void EscHeldWithNineQuits()
    {
        Input.Hold(0, 0, "Esc");
        Assert.True(scene.Run(0.1f));
        Input.Hold(0, 0, "Esc", "Nine");
        Assert.False(scene.Run(0.1f));
    }
}

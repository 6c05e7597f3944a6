// Starts the game: builds its scene and plays it from lines on standard input, each
// "SECONDS [BUTTON...] [Horizontal=V] [Vertical=V]", holding those inputs for that much game time,
// then printing a status line that stands in for the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
string[] buttonNames = { "Shoot", "Q", "Slow", "Esc", "Nine" };
var scene = new GameScene();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float seconds = 0, horizontal = 0, vertical = 0;
    var buttons = new List<string>();
    bool readable = words.Length > 0 && float.TryParse(words[0], out seconds) && seconds >= 0;
    for (int i = 1; readable && i < words.Length; i++)
    {
        string[] axis = words[i].Split('=');
        if (axis.Length == 2 && (axis[0] == "Horizontal" || axis[0] == "Vertical"))
        {
            readable = float.TryParse(axis[1], out float value) && value >= -1 && value <= 1;
            if (axis[0] == "Horizontal") horizontal = value; else vertical = value;
        }
        else
        {
            readable = Array.IndexOf(buttonNames, words[i]) >= 0;
            buttons.Add(words[i]);
        }
    }
    if (!readable)
    {
        Console.WriteLine($"can't read \"{line}\": give SECONDS, then any of {string.Join(" ", buttonNames)} Horizontal=V Vertical=V (V from -1 to 1)");
        continue;
    }

    Input.Hold(horizontal, vertical, buttons.ToArray());
    if (!scene.Run(seconds))
    {
        Console.WriteLine($"t={Time.time:0.00} the game has quit");
        return;
    }

    SceneManager m = scene.manager;
    EnemyController boss = scene.Boss;
    Player_Control player = scene.Player;
    Console.WriteLine($"t={Time.time:0.00} menu={Shows(m.menuDisplay)} name=\"{m.namedisplay.text}\""
        + (boss == null ? " boss=none" : $" boss={boss.bossname} {boss.health}/{boss.maxhealth} x={boss.transform.position.x:0.00}")
        + $" bossbar={m.hbar.fillAmount:0.00}"
        + (player == null ? " player=none" : $" player={player.GetHealth()} x={player.transform.position.x:0.00} y={player.transform.position.y:0.00}")
        + $" playerbar={m.plr_hbar.fillAmount:0.00} enemy_bullets={scene.Bullets("enemy_bullet")} player_bullets={scene.Bullets("plr_bullet")}"
        + $" endtext={Shows(m.endtext)} losstext={Shows(m.losstext)} music={Plays(m.music)} bossmusic={Plays(m.bossmusic)}");
}
Console.WriteLine($"t={Time.time:0.00} end of input");

static string Shows(GameObject o) => o.activeSelf ? "shown" : "hidden";

static string Plays(AudioSource s) => s.isPlaying ? "playing" : "off";

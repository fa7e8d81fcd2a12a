/*
 * Dumps the running game to the console, one line per thing found. Print writes the time and the
 * loaded scenes with their root objects, then each panel, menu UI and game UI through Contents. It
 * goes on to the player, enemies, puke stains and pools, ghosts, the level map through Level, and
 * finally checks. Each section searches for all objects of a type at the moment of the call, so a
 * section with nothing found prints nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Egg.Characters.Player;
using Egg.Puke;
using Egg.UI;
using Egg.UI.Buttons;
using Egg.UI.Panels.Level;
using Egg.World;
using Puke;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using StartLevelStar = Egg.UI.Panels.StartLevel.Star;

namespace Start
{
    /// <summary>
    /// Prints what a player would see: the loaded scenes, each open panel with its texts and
    /// buttons, the menu buttons, the player, the enemies, the puke and the level map.
    /// </summary>
    public static class Look
    {
        public static void Print()
        {
            // Time.time with two decimals, so 3.5 prints as "time 3.50s".
            Console.WriteLine("time " + Time.time.ToString("0.00") + "s");
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                Console.WriteLine("scene " + scene.name + ": " + string.Join(", ", Array.ConvertAll(scene.GetRootGameObjects(), go => go.name)));
            }
            foreach (BasePanel panel in UnityEngine.Object.FindObjectsOfType<BasePanel>())
                Console.WriteLine("panel " + panel.GetType().Name + Contents(panel.transform));
            foreach (MenuUI menu in UnityEngine.Object.FindObjectsOfType<MenuUI>())
                Console.WriteLine("menu" + Contents(menu.transform));
            foreach (GameUI game in UnityEngine.Object.FindObjectsOfType<GameUI>())
                Console.WriteLine("game ui" + Contents(game.transform));
            foreach (PlayerController player in UnityEngine.Object.FindObjectsOfType<PlayerController>())
                Console.WriteLine("player at " + player.transform.position + ": " + player.currentState.name + ", puke " + player.currentPukeType);
            // A dead enemy prints only "dead", so its currentState is not read.
            foreach (Egg.Characters.Enemy enemy in UnityEngine.Object.FindObjectsOfType<Egg.Characters.Enemy>())
                Console.WriteLine("enemy " + enemy.name + " at " + enemy.transform.position + ": " + (enemy.IsDead ? "dead" : enemy.currentState.name));
            foreach (WorldPukeParent world in UnityEngine.Object.FindObjectsOfType<WorldPukeParent>())
                Console.WriteLine("puke stains:" + string.Concat(world.GetComponentsInChildren<WorldPuke>().GroupBy(w => w.pukeType).Select(g => " " + g.Count() + " " + g.Key)));
            foreach (DynamicPukePool pool in UnityEngine.Object.FindObjectsOfType<DynamicPukePool>())
                Console.WriteLine("puke pool: " + pool.pukeType + ", " + (pool.FillValue * 100).ToString("0") + "% full");
            Ghosts.Print();
            foreach (LevelMenu map in UnityEngine.Object.FindObjectsOfType<LevelMenu>())
            {
                // Buttons that are inactive in the hierarchy are left out, so the map lists only
                // the levels that are showing.
                var levels = map.levelButtons.Where(b => b.gameObject.activeInHierarchy).Select(Level);
                Console.WriteLine("level map: " + string.Join(", ", levels));
            }
            Checks.Print();
        }

        /// <summary>The texts shown (with the checked boxes and radio buttons) and the buttons that take a tap.</summary>
        private static string Contents(Transform t)
        {
            var parts = new List<string>();
            foreach (Graphic g in t.GetComponentsInChildren<Graphic>())
            {
                // Takes the text of a legacy Text or a TextMeshPro text. Other Graphics, such as
                // images, give null and are skipped, as are empty strings.
                string text = g is Text ui ? ui.text : g is TMP_Text tmp ? tmp.text : null;
                if (!string.IsNullOrEmpty(text)) parts.Add("\"" + text + "\"");
            }
            foreach (CheckBoxButton box in t.GetComponentsInChildren<CheckBoxButton>())
                parts.Add(box.name + (box.isSelected ? " [x]" : " [ ]"));
            foreach (RadioButton radio in t.GetComponentsInChildren<RadioButton>())
                parts.Add(radio.name + (radio.isSelected ? " (o)" : " ( )"));
            var stars = t.GetComponentsInChildren<StartLevelStar>();
            // Counts the stars whose face object is active, so two lit out of three prints "stars
            // 2/3".
            if (stars.Length > 0) parts.Add("stars " + stars.Count(s => s.face.gameObject.activeSelf) + "/" + stars.Length);
            // Check boxes and radio buttons are already listed with their state, so they are
            // dropped here, along with buttons that are not interactable.
            var buttons = t.GetComponentsInChildren<Button>().Where(b => b.interactable && !(b.GetComponent<CheckBoxButton>() || b.GetComponent<RadioButton>()));
            if (buttons.Any()) parts.Add("buttons: " + string.Join(" ", buttons.Select(b => b.name)));
            // With nothing found the result is empty, so the caller's line ends right after the
            // name.
            return parts.Count > 0 ? ": " + string.Join(", ", parts) : "";
        }

        private static string Level(LevelButton btn)
        {
            Transform padlock = btn.transform.Find("Padlock(Clone)");
            // Locked takes priority and shows the text of the padlock clone's TextMeshPro.
            // Otherwise an interactable Button reads "open" and any other reads "closed".
            string state = btn.isLocked ? "locked " + padlock.GetComponentInChildren<TextMeshPro>().text
                : btn.GetComponent<Button>().interactable ? "open" : "closed";
            return btn.name + " " + state + (btn.isActiveLevel ? " (current)" : "");
        }
    }
}

// Stand-in for the engine's player: the host that builds the scenes and prefabs in code, runs the frames and delivers typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Cards;
using Features.Audio;
using Features.Level;
using Features.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's mouse and keys as typed commands: wait S, click NAME, drag NAME TARGET,
    /// hover NAME, key ACTION [X Y], slide NAME VALUE, show, quit.
    /// </summary>
    public static class Commands
    {
        public static void Run(string line, TextWriter output)
        {
            var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0) return;
            switch (args[0])
            {
                case "wait": Engine.Run(Number(args, 1, 1f)); return;
                case "show": Show(output); return;
                case "quit": Engine.Quit(); return;
                case "click": Report(output, line, Target(args, 1, output) is { } c && EventSystem.Click(c)); break;
                case "hover": Report(output, line, Target(args, 1, output) is { } h && EventSystem.Hover(h)); break;
                case "drag":
                    Report(output, line, Target(args, 1, output) is { } from && Target(args, 2, output) is { } to && EventSystem.Drag(from, to));
                    break;
                case "key": Report(output, line, InputSystem.Perform(args[1], new Vector2(Number(args, 2, 0), Number(args, 3, 0)))); break;
                case "slide":
                    var slider = Target(args, 1, output)?.GetComponent<Slider>();
                    if (slider) slider.value = Number(args, 2, 0);
                    Report(output, line, slider);
                    break;
                default: output.WriteLine($"unknown command: {args[0]}"); return;
            }
            Engine.Step();
        }

        private static void Report(TextWriter output, string line, bool taken)
        {
            if (!taken) output.WriteLine($"{line}: nothing took it");
        }

        private static float Number(string[] args, int index, float fallback) =>
            args.Length > index ? float.Parse(args[index], CultureInfo.InvariantCulture) : fallback;

        private static GameObject Target(string[] args, int index, TextWriter output)
        {
            var found = args.Length > index ? Find(args[index]) : null;
            if (!found) output.WriteLine($"no active object named {(args.Length > index ? args[index] : "")}");
            return found;
        }

        /// <summary>
        /// The last active object (the topmost window's) whose path is NAME or ends with /NAME;
        /// failing that, the last active button whose label text is NAME.
        /// </summary>
        public static GameObject Find(string name)
        {
            GameObject found = null;
            foreach (var (path, go) in Active())
                if (path == name || path.EndsWith("/" + name)) found = go;
            return found ? found : Active().LastOrDefault(a => a.go.GetComponent<Button>() && a.go.GetComponentInChildren<TMP_Text>()?.text == name).go;
        }

        private static IEnumerable<(string path, GameObject go)> Active()
        {
            var stack = new Stack<(string, GameObject)>(Engine.Roots.Reverse().Select(r => (Name(r), r)));
            while (stack.Count > 0)
            {
                var (path, go) = stack.Pop();
                if (!go.activeSelf) continue;
                yield return (path, go);
                for (int i = go.transform.childCount - 1; i >= 0; i--)
                {
                    var child = go.transform.GetChild(i).gameObject;
                    stack.Push((path + "/" + Name(child), child));
                }
            }
        }

        private static string Name(GameObject go) => go.name.Replace("(Clone)", "");

        private static string F(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>Prints the scene, the modules, the level and each active object with what it shows.</summary>
        public static void Show(TextWriter output)
        {
            output.WriteLine($"scene {SceneManager.GetActiveScene().name}  time {F(Time.time)}  timeScale {F(Time.timeScale)}  cursor {(Cursor.Current ? Cursor.Current.name : "system")}");
            if (Core.World != null)
                output.WriteLine("modules " + string.Join(", ", Core.World.Modules.Keys));
            if (Core.World?.Get<LevelModule>() is { Player: { } player } level)
                output.WriteLine($"level {level.LevelId}  hp {player.Hp}  resets {player.Resets}  ball {player.BallState}  tutor {player.IsTutor}  win {player.IsWin}");
            if (Core.World?.Get<AudioModule>()?.Model is { } model)
                output.WriteLine($"music {model.CurrentMusic}  master {F(model.MasterVolume)}  bgm {F(model.BgmVolume)}  sfx {F(model.SfxVolume)}");
            foreach (var (path, go) in Active())
            {
                var parts = go.GetComponents<Component>().Select(Describe).Where(s => s != null).ToList();
                output.WriteLine(parts.Count == 0 ? path : $"{path}: {string.Join("; ", parts)}");
            }
        }

        private static string Describe(Component c) => c switch
        {
            TMP_Text t => $"text \"{t.text}\"",
            Image i => $"sprite {(i.sprite ? i.sprite.name : "none")} fill {F(i.fillAmount)} alpha {F(i.color.a)}",
            Slider s => $"slider {F(s.value)}",
            Button b => $"button interactable {b.interactable && b.enabled}",
            CanvasGroup g => $"alpha {F(g.alpha)} raycasts {g.blocksRaycasts}",
            AudioSource a => $"audio {(a.clip ? a.clip.name : "none")} volume {F(a.volume)} playing {a.isPlaying}" +
                             (a.OneShots.Count > 0 ? " one-shots " + string.Join(",", a.OneShots.Select(o => o.name)) : ""),
            AudioManager m => "mixer " + string.Join(" ", m.Mixer.Values.Select(p => $"{p.Key}={F(p.Value)}")),
            Animator a => $"animator State {a.GetInteger("State")} trigger {a.LastTrigger ?? "none"}",
            LineRenderer l => $"ring {l.positionCount} points width {F(l.startWidth)} colour {l.startColor}" +
                              (l.positionCount > 0 ? $" point0 {l.GetPosition(0)}" : ""),
            Camera => $"rotation {c.transform.localRotation.eulerAngles}",
            ScrollRect r => $"scroll {F(r.verticalNormalizedPosition)}",
            CardDropView card when card.Data != null => $"card {card.Data.Symbol}/{card.Data.AltSymbol}/{card.Data.ResultSymbol} {card.State}" +
                                                        (card is TutorCardView { CanInteract: true } ? " unlocked" : ""),
            SymbolView symbol => $"symbol {symbol.Id}",
            Features.Animation.BaseAnimator b => $"scale {F(b.transform.localScale.x)} playing " +
                                                 string.Join(",", b.GetAllAnimations().Where(a => a.IsPlaying).Select(a => a.Name).DefaultIfEmpty("none")),
            _ => null
        };
    }
}

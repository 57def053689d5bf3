using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets.Scripts;
using Assets.Scripts.NPC;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the example player in this process, with its own PlayerPrefs file and game time.
    /// A new session starts as a new process would: no objects, the game's statics at their start.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public readonly string Prefs;
        public Player Player;
        private readonly StringWriter _output = new StringWriter(), _errors = new StringWriter();
        private readonly TextWriter _console = Console.Out, _errorConsole = Console.Error;

        public Session(string prefs = null, Action beforeStart = null, bool thieves = false)
        {
            Prefs = prefs ?? Path.Combine(Path.GetTempPath(), $"tycoon-{Guid.NewGuid():N}.json");
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", Prefs);
            PlayerLoop.Reset();
            foreach (var field in typeof(GlobalGameManager).Assembly.GetTypes()
                         .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                         .Where(f => !f.IsLiteral && !f.IsInitOnly && !f.DeclaringType.IsGenericTypeDefinition))
            {
                var type = field.FieldType;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) field.SetValue(null, Activator.CreateInstance(type));
                else if (type.IsValueType || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || typeof(UnityEngine.Object).IsAssignableFrom(type)) field.SetValue(null, null);
            }
            UnityEngine.Random.InitState(7);
            SceneManager.sceneLoaded -= KeepThievesOut;
            if (!thieves) SceneManager.sceneLoaded += KeepThievesOut;
            beforeStart?.Invoke();
            Console.SetOut(_output);
            Console.SetError(_errors);
            Player = new Player();
            Player.Wait(0.5f);
        }

        /// <summary>Thieves take a share of any sum, so in the tests whose jobs they are not part of none comes
        /// after a scene's load, and one that came in its OnEnable steals nothing.</summary>
        private static void KeepThievesOut(Scene scene, LoadSceneMode mode)
        {
            var roots = PlayerLoop.RootObjects.ToList();
            foreach (var fabric in roots.SelectMany(r => r.transform.GetComponentsInChildren<NPCFabric>(true)))
                SceneKit.Set(fabric, "_thiefSpawnChance", 0f);
            foreach (var thief in roots.SelectMany(r => r.transform.GetComponentsInChildren<NPC.ThiefBehaviour>(true)))
                SceneKit.Set(thief, "_moneyToSteal", 0);
        }

        /// <summary>Runs the player's commands, then returns the screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands) Assert.True(Player.Do(command), command);
            return Player.Screen();
        }

        public string Screen => Player.Screen();
        public string Output => _output.ToString();

        /// <summary>The text the screen shows at a path ending in the given one.</summary>
        public string Text(string path)
        {
            var match = Regex.Match(Screen, "^\\S*" + Regex.Escape(path) + ": (.*?)( \\(x[0-9.]+\\))?$", RegexOptions.Multiline);
            return match.Success ? match.Groups[1].Value : null;
        }

        public int Dollars => int.Parse(Text("DollarsCounter/Count"));
        public int Gems => int.Parse(Text("GemsCounter/Count"));

        /// <summary>The first visible object of that name that takes taps now.</summary>
        public GameObject Tappable(string name) => Player.Visible().FirstOrDefault(o => o.name.StartsWith(name) &&
            o.GetComponent<UnityEngine.UI.Image>()?.raycastTarget == true && o.GetComponent<UnityEngine.EventSystems.IPointerClickHandler>() != null);

        /// <summary>Quits, then starts the game again on the same saves.</summary>
        public Session Restart(Action beforeStart = null)
        {
            Do("quit");
            Restore();
            return new Session(Prefs, beforeStart);
        }

        /// <summary>Saves the time the game was last shut, as DataGM stores it.</summary>
        public static void SaveLogoutTime(DateTime time) =>
            PlayerPrefs.SetString("LogoutDateTime", Convert.ToBase64String(BitConverter.GetBytes(time.ToBinary())));

        /// <summary>How many coroutines run the named method now, as the stand-in player loop holds them.</summary>
        public static int Running(string method) =>
            ((System.Collections.Generic.List<Coroutine>)typeof(PlayerLoop).GetField("Coroutines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            .Count(c => !c.Done && c.Stack.Last().GetType().Name.StartsWith("<" + method + ">"));

        /// <summary>Runs frames until the condition holds, at most the given game time.</summary>
        public bool WaitFor(Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds; t += Player.FrameSeconds)
            {
                if (condition()) return true;
                PlayerLoop.Step(Player.FrameSeconds);
            }
            return condition();
        }

        /// <summary>Gives the console back; a script's exception written meanwhile fails the test.</summary>
        private void Restore()
        {
            Console.SetOut(_console);
            Console.SetError(_errorConsole);
            Assert.True(_errors.ToString() == "", _errors.ToString());
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            File.Delete(Prefs);
            Restore();
        }
    }
}

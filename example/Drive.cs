using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's host part for the exam scripts: loads a scene with a car that carries the named
/// scripts, plays a drive, one command a line, and tells the outcome.
/// Usage: dotnet run --project example -- SCRIPT... &lt; DRIVE
/// </summary>
public class Drive
{
    public readonly GameObject Car;
    public readonly List<MonoBehaviour> Scripts = new List<MonoBehaviour>();
    readonly Dictionary<string, GameObject> triggers = new Dictionary<string, GameObject>();

    static int Main(string[] scripts)
    {
        try
        {
            if (scripts.Length == 0)
            {
                throw new InvalidDataException("usage: dotnet run --project example -- SCRIPT... < DRIVE");
            }
            Console.Write(Run(Console.In.ReadToEnd(), scripts).Outcome());
            return 0;
        }
        catch (InvalidDataException e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
    }

    /// <summary>
    /// Loads the scene for the scripts and plays the drive in it.
    /// </summary>
    public static Drive Run(string drive, params string[] scripts)
    {
        string[] lines = drive.Split('\n');
        string[][] commands = lines.Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToArray();
        Drive run = new Drive(scripts, commands.Where(w => w.Length > 1 && (w[0] == "enter" || w[0] == "exit")).Select(w => w[1]));
        for (int i = 0; i < lines.Length; i++)
        {
            string[] words = commands[i];
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            try
            {
                run.Do(words);
            }
            catch (Exception e)
            {
                throw new InvalidDataException("line " + (i + 1) + ": " + lines[i].Trim() + ": " + e.Message);
            }
        }
        return run;
    }

    /// <summary>
    /// The scene: the car with the scripts, an object for each public field that a script declares,
    /// the UpCamera, and a trigger for each tag that the drive enters or leaves.
    /// </summary>
    Drive(string[] scripts, IEnumerable<string> tags)
    {
        Engine.Clear();
        Score.CurrentScore = 1;
        GameControlle.IndiactorStatus = "Off";
        EZReplayManager.get.useReplayGUI = false;
        Car = new GameObject("Car");
        Car.AddComponent<Rigidbody>();
        foreach (string name in scripts)
        {
            Type type = typeof(Score).Assembly.GetType(name);
            if (type == null || !type.IsSubclassOf(typeof(MonoBehaviour)))
            {
                throw new InvalidDataException("unknown script: " + name);
            }
            MonoBehaviour script = (MonoBehaviour)Car.AddComponent(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                field.SetValue(script, field.FieldType == typeof(GameObject) ? Trigger(field.Name) : Part(field));
            }
            Scripts.Add(script);
        }
        new GameObject("UpCamera") { tag = "UpCamera" }.AddComponent<Camera>();
        foreach (string tag in tags)
        {
            Trigger(tag);
        }
        Engine.Start();
    }

    GameObject Trigger(string tag)
    {
        if (!triggers.TryGetValue(tag, out GameObject trigger))
        {
            trigger = new GameObject(tag) { tag = tag };
            trigger.AddComponent<Collider>();
            triggers[tag] = trigger;
        }
        return trigger;
    }

    /// <summary>
    /// A component on an object of its own; panels start off screen, where the scripts hide them.
    /// </summary>
    static Component Part(FieldInfo field)
    {
        Component part = new GameObject(field.Name).AddComponent(field.FieldType);
        if (part is RectTransform)
        {
            part.transform.localPosition = new Vector3(0, 900, 0);
        }
        return part;
    }

    void Do(string[] words)
    {
        switch (words[0])
        {
            case "speed":
                Car.GetComponent<Rigidbody>().velocity = new Vector3(Number(words[1]), words.Length > 2 ? Number(words[2]) : 0, words.Length > 3 ? Number(words[3]) : 0);
                break;
            case "wait":
                for (double frames = Math.Round(Number(words[1]) / Engine.FixedDeltaTime); frames > 0; frames--)
                {
                    Engine.Frame();
                }
                break;
            case "enter":
            case "exit":
                // Physics sends no trigger message for an inactive object or while time is paused.
                GameObject trigger = triggers[words[1]];
                if (trigger.activeSelf && Time.timeScale > 0)
                {
                    Engine.Send(Car, words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", trigger.GetComponent<Collider>());
                }
                break;
            case "signal":
                GameControlle.IndiactorStatus = words[1];
                break;
            case "slider":
                Slider slider = Scripts.Select(s => s.GetType().GetField(words[1])?.GetValue(s)).OfType<Slider>().FirstOrDefault()
                    ?? throw new MissingFieldException("no script has a Slider of that name");
                slider.value = Number(words[2]);
                break;
            case "press":
                if (!Scripts.Any(s => s.GetType().GetMethod(words[1], Type.EmptyTypes) != null))
                {
                    throw new MissingMethodException("no script has it");
                }
                Engine.Send(Car, words[1]);
                break;
            default:
                throw new InvalidDataException("unknown command");
        }
    }

    /// <summary>
    /// The score in points, the time scale, the replay flag, and for the public fields of each script
    /// the texts, the sounds playing, the panel positions and the static flags.
    /// </summary>
    public string Outcome()
    {
        StringBuilder outcome = new StringBuilder();
        outcome.AppendLine("score: " + Mathf.Round(Score.CurrentScore * 100));
        outcome.AppendLine("timeScale: " + Time.timeScale);
        outcome.AppendLine("replay: " + EZReplayManager.get.useReplayGUI);
        foreach (MonoBehaviour script in Scripts)
        {
            foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                string shown = field.GetValue(script) switch
                {
                    Text text when text.text != "" => text.text.TrimEnd('\n'),
                    AudioSource audio when audio.isPlaying => "playing",
                    RectTransform panel => panel.localPosition.ToString(),
                    bool flag => flag.ToString(),
                    _ => null
                };
                if (shown != null)
                {
                    outcome.AppendLine(script.GetType().Name + "." + field.Name + ": " + shown);
                }
            }
        }
        return outcome.ToString();
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}

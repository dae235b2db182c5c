// The start, not the game's code: it does Unity's part for the scripts in src/. It builds the scene in
// code, as no Unity scene file is at hand, fills [SerializeField] fields by reflection as Unity's
// serializer does, runs the frame loop, and turns typed commands into the button presses and NeuroTag
// focus events that Unity and the headset would send.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using NextMind.Calibration;
using NextMind.NeuroTags;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public static class Program
{
    public static GameManager game;
    public static PlayableDirector melody, rhythm;
    public static AudioSource melodyAudio;

    static readonly float[] columns = { -3.0f, -1.0f, 1.0f, 3.0f };

    public static void Main()
    {
        Build();
        Console.WriteLine(Screen());
        for (string line; Application.isPlaying && (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine("> " + line);
            Command(line);
            Console.WriteLine(Screen());
        }
    }

    // Loads the scene as Unity does when play starts, and runs its first frame.
    public static void Build()
    {
        Engine.Clear();
        SceneBase.gameManager = null;
        SceneBase.soundManager = null;
        SceneBase.noteManager = null;

        game = Add<GameManager>("GameManager", null);
        var calibration = Scene<SceneCalibration>(GameManager.ESceneType.Calibration);
        var select = Scene<SceneSelect>(GameManager.ESceneType.Select);
        var notes = Scene<SceneNotes>(GameManager.ESceneType.Notes);
        var kaeru = Scene<SceneKaeru>(GameManager.ESceneType.Kaeru);
        var piano = Scene<ScenePiano>(GameManager.ESceneType.Piano);
        Set(game, "sceneList", new List<SceneBase> { calibration, select, notes, kaeru, piano });
        Set(calibration, "_calibrationManager", Add<CalibrationManager>("CalibrationManager", calibration.transform, active: false));

        var sound = Add<SoundManager>("SoundManager", null);
        var timelineMelody = Make("TimelineMelody", sound.transform);
        var timelineRyhthm = Make("TimelineRyhthm", sound.transform);
        melody = timelineMelody.AddComponent<PlayableDirector>();
        melodyAudio = timelineMelody.AddComponent<AudioSource>();
        rhythm = timelineRyhthm.AddComponent<PlayableDirector>();
        melody.duration = rhythm.duration = GameManager.KAERU_MELODY_COUNT * GameManager.KAERU_NOTEGRP_COUNT * GameManager.KAERU_TEMPO_DT;
        rhythm.signal += sound.OnSignalReceivedBgmPlayEnd;
        Set(sound, "timelineMelody", timelineMelody);
        Set(sound, "timelineRyhthm", timelineRyhthm);
        Set(sound, "textTempoCounter", Add<Text>("TextTempoCounter", kaeru.transform, 0.0f, 2.0f));
        Set(sound, "frogImages", Enumerable.Range(0, GameManager.KAERU_NOTEGRP_COUNT).Select(i => Add<Image>("FrogImage" + i, kaeru.transform, i - 3.5f, 1.0f, false)).ToList());

        var noteManager = Add<NoteManager>("NoteManager", notes.transform, active: false);
        Set(noteManager, "neuroTags", Tags(noteManager.transform));
        noteManager.uiNoteBgn = Make("NoteBgn", noteManager.transform, 0.0f, 4.0f);
        noteManager.uiNoteEnd = Make("NoteEnd", noteManager.transform, 0.0f, -3.0f);
        noteManager.uiNoteParent = Make("NoteParent", noteManager.transform);
        Set(noteManager, "prefabNote", Add<Note>("Note", noteManager.transform, active: false).gameObject);
        Set(notes, "neuroTags", Tags(notes.transform));
        var imageFocus = Add<Image>("ImageFocus", notes.transform, active: false);
        imageFocus.gameObject.AddComponent<Animator>();
        Set(notes, "imageFocus", imageFocus);
        Set(notes, "focusedFrog", Add<Image>("FocusedFrog", notes.transform, active: false));
        Set(notes, "audioFocus", Add<AudioSource>("AudioFocus", notes.transform));
        Add<FrogModel>("FrogModel", notes.transform, 0.0f, 2.0f);

        Set(kaeru, "neuroTags", Tags(kaeru.transform));
        Set(kaeru, "textMessage", Add<Text>("TextMessage", kaeru.transform, 0.0f, 3.0f));
        Set(kaeru, "textSong", Add<Text>("TextSong", kaeru.transform, 0.0f, -2.0f));
        Set(piano, "neuroTags", Tags(piano.transform));

        Application.isPlaying = true;
        Engine.Frame();
    }

    // `wait S` runs S seconds of frames; any other line calls a method of the current scene, else of
    // the GameManager, with an optional int argument, and the frame it happened in is run.
    public static void Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        if (words[0] == "wait")
        {
            for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime); i > 0; i--)
            {
                Engine.Frame();
            }
            return;
        }
        object target = game.GetCurrentScene();
        var method = target.GetType().GetMethod(words[0]) ?? (target = game).GetType().GetMethod(words[0]);
        if (method == null)
        {
            Console.WriteLine("unknown command: " + words[0]);
            return;
        }
        method.Invoke(target, words.Skip(1).Take(method.GetParameters().Length).Select(w => (object)int.Parse(w)).ToArray());
        Engine.Frame();
    }

    // The current scene, each active object under it with its position and text, and the sound.
    public static string Screen()
    {
        var scene = game.GetCurrentScene().transform;
        var screen = new StringBuilder("scene: " + scene.gameObject.name + "\n");
        Print(screen, scene, "  ");
        screen.Append($"sound: melody {Plays(melody)}{(melodyAudio.mute ? " (muted)" : "")}, rhythm {Plays(rhythm)}");
        return screen.ToString();
    }

    static string Plays(PlayableDirector director) => director.state == PlayState.Playing ? "playing" : "stopped";

    static void Print(StringBuilder screen, Transform parent, string indent)
    {
        foreach (Transform child in parent)
        {
            if (child.gameObject.activeSelf)
            {
                var text = child.GetComponent<Text>();
                screen.Append($"{indent}{child.gameObject.name} {child.position}{(text ? " \"" + text.text.Replace('\n', '|') + "\"" : "")}\n");
                Print(screen, child, indent + "  ");
            }
        }
    }

    static T Scene<T>(GameManager.ESceneType type) where T : SceneBase, new()
    {
        var scene = Add<T>(typeof(T).Name, null, active: false);
        Set(scene, "ownSceneType", type);
        return scene;
    }

    static List<NeuroTag> Tags(Transform parent) => columns.Select((x, i) => Add<NeuroTag>("NeuroTag" + i, parent, x, -4.0f)).ToList();

    static T Add<T>(string name, Transform parent, float x = 0.0f, float y = 0.0f, bool active = true) where T : Component, new() =>
        Make(name, parent, x, y, active).AddComponent<T>();

    static GameObject Make(string name, Transform parent, float x = 0.0f, float y = 0.0f, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.position = new Vector3(x, y, 0.0f);
        if (!active)
        {
            gameObject.SetActive(false);
        }
        return gameObject;
    }

    // As Unity's serializer fills a [SerializeField] field, private or on a base class.
    static void Set(object target, string field, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
        }
    }
}

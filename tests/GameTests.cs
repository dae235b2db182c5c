using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test loads the scene through the start and types its commands. The engine's state is static,
// and xunit runs the tests of one class one at a time.
public class GameTests
{
    static void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            Program.Command(line);
        }
    }

    static string Scene => Program.game.GetCurrentScene().gameObject.name;
    static bool Shown(string name) => GameObject.Find(name) != null;
    static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;
    static Note[] Notes => SceneBase.noteManager.uiNoteParent.transform.GetComponentsInChildren<Note>(true);

    [Fact]
    public void BootOpensCalibrationWithItsManagerAndHidesTheOtherScenes()
    {
        Program.Build();
        Assert.Equal("SceneCalibration", Scene);
        Assert.True(Shown("CalibrationManager"));
        Assert.DoesNotContain(new[] { "SceneSelect", "SceneNotes", "SceneKaeru", "ScenePiano" }, Shown);
    }

    [Fact]
    public void SkipOpensSelect()
    {
        Program.Build();
        Do("OnButtonSkip");
        Assert.Equal("SceneSelect", Scene);
        Assert.False(Shown("SceneCalibration") || Shown("CalibrationManager"));
    }

    [Fact]
    public void SelectButtonsOpenTheirScenesAndBackOpensCalibration()
    {
        Program.Build();
        Do("OnButtonSkip", "OnClickKaeru");
        Assert.Equal("SceneKaeru", Scene);
        Do("OnBackCalibration", "OnClickBack");
        Assert.Equal("SceneCalibration", Scene);
        Do("OnButtonSkip", "OnClickPiano");
        Assert.Equal("ScenePiano", Scene);
        Do("OnBackCalibration", "OnButtonSkip", "OnClickNotes");
        Assert.Equal("SceneNotes", Scene);
        Assert.False(Shown("SceneSelect"));
    }

    [Fact]
    public void NotesUnmuteTheMelodyForTheFocusedGroupAndMuteItForAnother()
    {
        Program.Build();
        Do("OnButtonSkip", "OnClickNotes");
        Assert.EndsWith("sound: melody playing (muted), rhythm playing", Program.Screen());
        Do("wait 14");
        var first = Notes.Single(n => n.gameObject.activeSelf);
        Do("OnFocusedNeuroTag " + first.tagId);
        var focus = GameObject.Find("ImageFocus");
        Assert.Equal(first.transform.position.x, focus.transform.position.x);
        Assert.Equal(first.transform.position.x, GameObject.Find("FocusedFrog").transform.position.x);
        Assert.True(focus.GetComponent<Animator>().GetBool("FocusOn"));
        Assert.True(GameObject.Find("AudioFocus").GetComponent<AudioSource>().isPlaying);
        Do("wait 4.2");
        Assert.False(Program.melodyAudio.mute);
        Do("wait 4.6");
        Assert.True(Program.melodyAudio.mute);
        Assert.False(Shown("ImageFocus") || Shown("FocusedFrog"));
    }

    [Fact]
    public void NotesIgnoreAFocusOutsideTheTagsAndReuseLandedNotes()
    {
        Program.Build();
        Do("OnButtonSkip", "OnClickNotes", "OnFocusedNeuroTag 1", "OnFocusedNeuroTag 4");
        Assert.Equal(-1.0f, GameObject.Find("ImageFocus").transform.position.x);
        Do("wait 30");
        Assert.InRange(Notes.Length, 8, 9);
    }

    [Fact]
    public void KaeruMarksTheFocusedPartsAndReplaysWithTheNgPartsMuted()
    {
        Program.Build();
        Do("OnButtonSkip", "OnClickKaeru");
        Assert.Equal("Push Start Button", TextOf("TextMessage"));
        Assert.DoesNotContain("NeuroTag", Program.Screen());
        Do("OnGameStart", "wait 6.3", "OnFocusedNeuroTag", "wait 9", "OnFocusedNeuroTag", "wait 9");
        Assert.Equal("RESULT\n\n[0] = OK\n[1] = NG\n[2] = OK\n[3] = NG\n", TextOf("TextMessage"));
        var muted = new List<bool> { Program.melodyAudio.mute };
        for (int part = 1; part < GameManager.KAERU_MELODY_COUNT; part++)
        {
            Do("wait 4.5");
            muted.Add(Program.melodyAudio.mute);
        }
        Assert.Equal(new[] { false, true, false, true }, muted);
    }

    [Fact]
    public void KaeruStopsMidwayIgnoresFocusOutsideTheGameMainAndShowsBeatAndLyric()
    {
        Program.Build();
        Do("OnButtonSkip", "OnClickKaeru", "OnGameStart", "wait 5", "OnGameStop", "wait 5");
        Assert.Equal("Push Start Button", TextOf("TextMessage"));
        Assert.DoesNotContain("NeuroTag", Program.Screen());
        Assert.EndsWith("melody stopped (muted), rhythm stopped", Program.Screen());
        Do("OnGameStart", "wait 29.75", "OnFocusedNeuroTag");
        Assert.Equal("**** **", TextOf("TextTempoCounter"));
        Assert.Equal("ki ko e te ku ru", TextOf("TextSong"));
        Assert.DoesNotContain(((SceneKaeru)Program.game.GetCurrentScene()).GetKaeruData(), part => part.isFocused);
    }

    [Fact]
    public void PianoStartsAndStopsBothTimelinesAndGoesBackToCalibration()
    {
        Program.Build();
        Do("OnButtonSkip", "OnClickPiano", "OnGameStart");
        Assert.EndsWith("sound: melody playing, rhythm playing", Program.Screen());
        Do("OnGameStop");
        Assert.EndsWith("sound: melody stopped, rhythm stopped", Program.Screen());
        Do("OnGameStart", "OnBackCalibration");
        Assert.Equal("SceneCalibration", Scene);
        Assert.EndsWith("sound: melody stopped, rhythm stopped", Program.Screen());
    }

    [Fact]
    public void EachEndOfTheBgmResetsTheNoteManagersPlayParameters()
    {
        Program.Build();
        Do("OnButtonSkip", "OnClickPiano", "OnGameStart");
        SceneBase.noteManager.heartbeat = 0.0f;
        Do("wait 18");
        Assert.Equal(0.0f, SceneBase.noteManager.heartbeat);
        Do("wait 0.2");
        Assert.Equal(1.0f, SceneBase.noteManager.heartbeat);
        SceneBase.noteManager.heartbeat = 0.0f;
        Do("wait 18.1");
        Assert.Equal(1.0f, SceneBase.noteManager.heartbeat);
    }

    [Fact]
    public void FrogModelTurnsAndPulsesWithTheHeartbeat()
    {
        Program.Build();
        Do("OnButtonSkip", "OnClickNotes", "wait 1.2");
        var frog = GameObject.Find("FrogModel").transform;
        float angle = frog.localRotation.eulerAngles.z;
        Do("wait 1");
        Assert.Equal(angle + 1.0f, frog.localRotation.eulerAngles.z);
        Assert.Equal(10.0f + SceneBase.noteManager.heartbeat, frog.localScale.x);
        Assert.InRange(SceneBase.noteManager.heartbeat, 0.0f, 0.99f);
    }

    [Fact]
    public void ExitQuitsTheGameAndEndsTheStart()
    {
        var output = new StringWriter();
        Console.SetIn(new StringReader("Exit\nOnButtonSkip\n"));
        Console.SetOut(output);
        Program.Main();
        Assert.False(Application.isPlaying);
        Assert.DoesNotContain("> OnButtonSkip", output.ToString());
    }
}

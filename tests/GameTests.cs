using System;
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

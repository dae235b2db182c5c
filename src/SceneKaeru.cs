/*
 * Runs a focus game. After a countdown it shows four neuro tags one at a time in shuffled order
 * and records which ones the player focused on. It then replays the melody slot by slot, muted
 * where the tag was not focused, with lyric text shown. Update works as a state machine in which
 * each action state starts one coroutine and at once moves to a waiting state, and each coroutine
 * sets the next action state at its end. OnGameStart begins the sequence, OnFocusedNeuroTag
 * records focus, and OnGameStop or OnBackCalibration stop the coroutines and sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NextMind.Calibration;
using NextMind;
using NextMind.NeuroTags;
using System.Linq;

public class SceneKaeru : SceneBase
{
    [SerializeField]
    private List<NeuroTag> neuroTags = new List<NeuroTag>(); //< neurotaglit

    [SerializeField]
    private Text textMessage;
    [SerializeField]
    private Text textSong;

    /// <summary>
    /// Four rows, one per melody slot, by eight columns, one per beat in a group; SetSong picks the
    /// cell.
    /// </summary>
    private static string[,] songArray = new string[,]
    {
        { "ka", "ka e", "ka e ru", "ka e ru no", "ka e ru no u ", "ka e ru no u ta", "ka e ru no u ta ga", "ka e ru no u ta ga"},
        { "ki", "ki ko", "ki ko e", "ki ko e te", "ki ko e te ku", "ki ko e te ku ru", "ki ko e te ku ru yo", "ki ko e te ku ru yo"},
        { "gwa", "gwa", "gwa gwa", "gwa gwa", "gwa gwa gwa", "gwa gwa gwa", "gwa gwa gwa gwa", "gwa gwa gwa gwa"},
        { "gege", "gege gege", "gege gege gege", "gege gege gege gege", "gege gege gege gege gwa", "gege gege gege gege gwa gwa", "gege gege gege gege gwa gwa gwa", "gege gege gege gege gwa gwa gwa"},
    };

    public enum EGameState
    {
        None = 0,
        ReadyStart,
        ReadyStart_EndWait,
        GameMain,
        GameMain_EndWait,
        GameResult,
        GameResult_EndWait,
        GameStop,
        GameStop_EndWait,
    }
    /// <summary>
    /// Update ignores None, the _EndWait states and GameStop.
    /// </summary>
    private EGameState gameState = EGameState.None;

    private Coroutine corouineReadyStart = null;
    private Coroutine corouineGameMain = null;
    private Coroutine corouineGameResult = null;

    // Use this for initialization
    void Start()
    {
        SetGameState(EGameState.None);
        DispNeurTag(GameManager.INVALID_NEURO_TAG_ID);
        SetTextMessage("Push Start Button");
    }

    // Update is called once per frame
    void Update()
    {
        // Moving to the _EndWait state right after StartCoroutine keeps the coroutine from being
        // started again on the next frame.
        switch (gameState)
        {
            case EGameState.ReadyStart:
                this.corouineReadyStart = StartCoroutine(CoStartReadyStart());
                SetGameState(EGameState.ReadyStart_EndWait);
                break;
            case EGameState.GameMain:
                this.corouineGameMain = StartCoroutine(CoStartGameMain());
                SetGameState(EGameState.GameMain_EndWait);
                break;
            case EGameState.GameResult:
                this.corouineGameResult = StartCoroutine(CoStartGameResult());
                SetGameState(EGameState.GameResult_EndWait);
                break;
            default:
                break;
        }
        // Called every frame in every state, so the lyric line follows the tempo counter.
        SetSong();
    }


    public override void SetSceneActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    #region Coroutine

    private IEnumerator CoStartReadyStart()
    {
        // Shows 3, 2 and 1 one second apart, then Start for one more second, about 4 s before
        // GameMain.
        for (int i=0; i<3; i++)
        {
            SetTextMessage(string.Format("Ready to {0} second.", 3 - i));
            yield return new WaitForSeconds(1.0f);
        }
        SetTextMessage("Start");
        yield return new WaitForSeconds(1.0f);
        SetTextMessage("Game Main");
        SetGameState(EGameState.GameMain);
        SceneBase.soundManager.SetKaeruImage(false);
        SceneBase.soundManager.ChgangeState(SoundManager.ESoundState.Play);
        yield return null;
    }

    private IEnumerator CoStartGameMain()
    {
        SetTextMessage("Focus at quad");
        SceneBase.soundManager.MuteMelody(true);
        SceneBase.soundManager.SetKaeruImage(false);

        // Reshuffles the tag order and clears the focus flags, so each round has a new order.
        KaeruDataInit();

        SetKaeruIndex(0);
        KaeruData nowKaeruData;
        GetCurrentKaeruData(out nowKaeruData);
        DispNeurTag(nowKaeruData.neuroTagId);
        // Each slot lasts 8 × 0.566 ≈ 4.53 s, so the four slots take about 18 s. Focus that
        // arrives during a slot is stored on that slot's index.
        yield return new WaitForSeconds(nowKaeruData.neuroTagLeftDt);

        SetKaeruIndex(1);
        GetCurrentKaeruData(out nowKaeruData);
        DispNeurTag(nowKaeruData.neuroTagId);
        yield return new WaitForSeconds(nowKaeruData.neuroTagLeftDt);

        SetKaeruIndex(2);
        GetCurrentKaeruData(out nowKaeruData);
        DispNeurTag(nowKaeruData.neuroTagId);
        yield return new WaitForSeconds(nowKaeruData.neuroTagLeftDt);

        SetKaeruIndex(3);
        GetCurrentKaeruData(out nowKaeruData);
        DispNeurTag(nowKaeruData.neuroTagId);
        yield return new WaitForSeconds(nowKaeruData.neuroTagLeftDt);

        SetGameState(EGameState.GameResult);
        yield return null;
    }
    
    private IEnumerator CoStartGameResult()
    {
        string strResult = "RESULT\n\n";
        var kaeruDataList = GetKaeruData();
        for (int i=0; i<kaeruDataList.Count; i++)
        {
            strResult += string.Format("[{0}] = ", i);
            strResult += ((kaeruDataList[i].isFocused) ? "OK" : "NG");
            strResult += "\n";
        }
        SetTextMessage(strResult);

        SceneBase.soundManager.SetKaeruImage(true);

        DispNeurTag(GameManager.INVALID_NEURO_TAG_ID);

        bool hasValidData = false;
        KaeruData nowKaeruData;

        SetKaeruIndex(0);
        hasValidData = GetCurrentKaeruData(out nowKaeruData);
        // The melody is muted for a slot that was not focused or that has no data.
        SceneBase.soundManager.MuteMelody((hasValidData == false) || (nowKaeruData.isFocused == false));
        yield return new WaitForSeconds(nowKaeruData.neuroTagLeftDt);

        SetKaeruIndex(1);
        hasValidData = GetCurrentKaeruData(out nowKaeruData);
        SceneBase.soundManager.MuteMelody((hasValidData == false) || (nowKaeruData.isFocused == false));
        yield return new WaitForSeconds(nowKaeruData.neuroTagLeftDt);

        SetKaeruIndex(2);
        hasValidData = GetCurrentKaeruData(out nowKaeruData);
        SceneBase.soundManager.MuteMelody((hasValidData == false) || (nowKaeruData.isFocused == false));
        yield return new WaitForSeconds(nowKaeruData.neuroTagLeftDt);

        SetKaeruIndex(3);
        hasValidData = GetCurrentKaeruData(out nowKaeruData);
        SceneBase.soundManager.MuteMelody((hasValidData == false) || (nowKaeruData.isFocused == false));
        yield return new WaitForSeconds(nowKaeruData.neuroTagLeftDt);
        
        // Setting GameResult again makes Update start this coroutine anew, so the result playback
        // repeats until OnGameStop or OnBackCalibration.
        SetGameState(EGameState.GameResult);
        yield return null;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Shows only the tag whose list index equals _tagId; INVALID_NEURO_TAG_ID (-1) hides all of
    /// them.
    /// </summary>
    private void DispNeurTag(int _tagId)
    {
        for (int i=0; i<neuroTags.Count; i++)
        {
            neuroTags[i].gameObject.SetActive(i == _tagId);
        }
    }

    private void SetGameState(EGameState _state)
    {
        gameState = _state;
    }

    private void SetTextMessage(string _text)
    {
        if (textMessage != null)
        {
            textMessage.text = _text;
        }
    }

    private void StopCoroutines()
    {
        // Each running coroutine is stopped and its handle nulled, so a later call finds nothing
        // left to stop.
        if (this.corouineReadyStart != null)
        {
            StopCoroutine(this.corouineReadyStart);
            this.corouineReadyStart = null;
        }
        if (this.corouineGameMain != null)
        {
            StopCoroutine(this.corouineGameMain);
            this.corouineGameMain = null;
        }
        if (this.corouineGameResult != null)
        {
            StopCoroutine(this.corouineGameResult);
            this.corouineGameResult = null;
        }
    }

    #endregion
    private void SetSong()
    {
        string song = "";
        if (textSong == null)
        {
            return;
        }

        // Lyrics appear only while sound plays and the game is in a result state; otherwise the
        // text is cleared.
        if (SceneBase.soundManager.SoundState == SoundManager.ESoundState.Play)
        {
            if ((gameState == EGameState.GameResult) || (gameState == EGameState.GameResult_EndWait))
            {
                // The clamps keep both indices inside the 4 × 8 table; for example, a tempo
                // counter of 9 shows column 7.
                int melodyIndex = Mathf.Clamp(this.kaeruDataIndex, 0, 3);
                int tempoIndex = Mathf.Clamp(SceneBase.soundManager.TempoCounter, 0, 7);
                song = songArray[melodyIndex, tempoIndex];
            }
        }

        textSong.text = song;
    }

    #region KaeruData
    /// <summary>
    /// One slot of a round: which tag is shown, how long it stays, and whether the player focused
    /// on it.
    /// </summary>
    public struct KaeruData
    {
        public int neuroTagId;
        public float neuroTagLeftDt;
        public bool isFocused;
        public KaeruData(int _tagid, float _dt, bool _focuced)
        {
            neuroTagId = _tagid;
            neuroTagLeftDt = _dt;
            isFocused = _focuced;
        }
    }

    private int kaeruDataIndex = 0;
    private List<KaeruData> kaeruDataList = new List<KaeruData>();

    public void KaeruDataInit()
    {
        int[] neuroTagIdsArray;
        {
            neuroTagIdsArray = new int[] { 0, 1, 2, 3, };
            // Sorting by fresh Guids gives a random order of the four tag ids.
            neuroTagIdsArray = neuroTagIdsArray.OrderBy(i => System.Guid.NewGuid()).ToArray();
        }

        kaeruDataIndex = 0;
        kaeruDataList.Clear();
        for (int i=0; i<GameManager.KAERU_MELODY_COUNT; i++)
        {
            // One entry per melody slot, each lasting one eight-beat group.
            kaeruDataList.Add(new KaeruData(neuroTagIdsArray[i], (GameManager.KAERU_NOTEGRP_COUNT * GameManager.KAERU_TEMPO_DT), false));
        }
    }

    public void SetKaeruIndex(int _kaeruDataIndex)
    {
        this.kaeruDataIndex = _kaeruDataIndex;
    }

    public List<KaeruData> GetKaeruData()
    {
        return kaeruDataList;
    }

    /// <summary>
    /// Returns false outside the list and hands back an entry with no tag and the usual slot
    /// length, so callers can still wait one slot.
    /// </summary>
    public bool GetCurrentKaeruData(out KaeruData _outKaeruData)
    {
        bool result = false;
        if ((kaeruDataIndex >= 0) && (kaeruDataIndex < kaeruDataList.Count))
        {
            _outKaeruData = kaeruDataList[kaeruDataIndex];
            result = true;
        }
        else
        {
            _outKaeruData = new KaeruData(GameManager.INVALID_NEURO_TAG_ID, (GameManager.KAERU_NOTEGRP_COUNT * GameManager.KAERU_TEMPO_DT), false);
        }
        return result;
    }

    public void SetCurrentKaeruDataFocused(bool focused)
    {
        if ((kaeruDataIndex >= 0) && (kaeruDataIndex < kaeruDataList.Count))
        {
            // KaeruData is a struct and the list indexer returns a copy, so the changed copy must
            // be written back.
            var kaeruData = kaeruDataList[kaeruDataIndex];
            kaeruData.isFocused = focused;
            kaeruDataList[kaeruDataIndex] = kaeruData;
        }
    }
    #endregion

    #region Callback from SceneRoot.OnGameStart()
    public void OnGameStart()
    {
        // Does nothing when a shared manager is missing. Sound is stopped before ReadyStart, and
        // CoStartReadyStart later sets it back to Play.
        if ((gameManager == null) || (soundManager == null))
        {
            return;
        }

        // サウンド停止
        SceneBase.soundManager.ChgangeState(SoundManager.ESoundState.Stop);

        // ゲーム開始
        SetGameState(EGameState.ReadyStart);

        // 開発用表示(ゲーム開始時に「生きてる」表示をオフする。)
        SceneBase.soundManager.SetKaeruImage(false);
    }
    #endregion

    #region Callback from SceneRoot.OnGameStop()
    public void OnGameStop()
    {
        if ((gameManager == null) || (soundManager == null))
        {
            return;
        }

        // サウンド停止
        SceneBase.soundManager.ChgangeState(SoundManager.ESoundState.Stop);

        // Coroutines are stopped before the state changes so that none of them can set a new
        // action state afterwards.
        StopCoroutines();

        // ゲーム停止
        SetGameState(EGameState.GameStop);
        DispNeurTag(GameManager.INVALID_NEURO_TAG_ID);

        // 開発用表示(ゲーム停止時に「生きてる」表示をオフする。)
        SceneBase.soundManager.SetKaeruImage(false);

        SetTextMessage("Push Start Button");
    }
    #endregion

    /// <summary>
    /// Does the same shutdown as OnGameStop, then switches to the Select scene.
    /// </summary>
    public void OnBackCalibration()
    {
        if ((gameManager == null) || (soundManager == null))
        {
            return;
        }

        // サウンド停止
        SceneBase.soundManager.ChgangeState(SoundManager.ESoundState.Stop);

        StopCoroutines();

        // ゲーム停止
        SetGameState(EGameState.GameStop);
        DispNeurTag(GameManager.INVALID_NEURO_TAG_ID);

        // 開発用表示(ゲーム停止時に「生きてる」表示をオフする。)
        SceneBase.soundManager.SetKaeruImage(false);

        // 選択画面に戻る
        SceneBase.gameManager.ChangeScene(GameManager.ESceneType.Select);
    }

    public void OnFocusedNeuroTag()
    {
        // Focus only counts while the four tags are being shown; at other times it is just logged.
        if ((gameState == EGameState.GameMain) || (gameState == EGameState.GameMain_EndWait))
        {
            SetCurrentKaeruDataFocused(true);
            Debug.Log(string.Format("*** OnFocusedNeuroTag() : index=[{0}] is true", kaeruDataIndex));
        }
        else
        {
            Debug.Log(string.Format("*** OnFocusedNeuroTag() : index=[{0}] is false", kaeruDataIndex));
        }
    }
}

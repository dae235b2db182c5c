/*
 * Spawns falling notes in time with the beat and drives the heartbeat value that other objects
 * read to pulse their scale. Play resets the spawn state, starts the melody muted and then the
 * rhythm track, and puts Update into a delay. After the delay, Update spawns one note per beat and
 * picks a new neuro tag column at the start of each eight-note group. Notes are pooled under
 * uiNoteParent: spent ones are reactivated before any new one is instantiated. Stop halts spawning
 * and both music tracks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NextMind;
using NextMind.NeuroTags;

public class NoteManager : MonoBehaviour
{
    [SerializeField]
    private List<NeuroTag> neuroTags = new List<NeuroTag>(); //< neurotaglit

    [SerializeField]
    private GameObject prefabNote;

    [SerializeField]
    public GameObject uiNoteBgn;
    [SerializeField]
    public GameObject uiNoteEnd;
    [SerializeField]
    public GameObject uiNoteParent;

    float delayDt = 0.0f;

    private enum EState
    {
        DELAY = 0,
        START = 1,
        STOP = 2,
    }
    private EState ownState = EState.DELAY;

    float spawnDt = 0.0f;

    int spawnNeuroTagId = 0;
    int spawnNoteTotal = 0;
    int spawnNoteMelodyId = 0;
    float spawnNoteSpeed = 0.0f;

    public float heartbeat = 1.0f;
    float heartbeatDeltaTime = 0.0f;

    // Use this for initialization
    void Start()
    {
        float yDistance = Mathf.Abs(this.uiNoteBgn.transform.position.y - this.uiNoteEnd.transform.position.y);
        // Speed is set so a note crosses from the begin marker to the end marker in one group of 8
        // beats. For a 453-unit gap that is 453 / (8 × 0.566) ≈ 100 units per second.
        this.spawnNoteSpeed = yDistance / (GameManager.KAERU_TEMPO_DT * GameManager.KAERU_NOTEGRP_COUNT);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateHeartbeat();

        switch (ownState)
        {
            case EState.DELAY:
                // Counts down the delay given to Play. On reaching zero it moves to START with
                // spawnDt at zero, so the first note spawns on the next frame.
                if (delayDt > 0.0f)
                {
                    delayDt -= Time.deltaTime;
                }
                if (delayDt <= 0.0f)
                {
                    delayDt = 0.0f;
                    ownState = EState.START;
                    spawnDt = 0.0f;
                    spawnNoteTotal = 0;
                }
                break;
            case EState.START:
                // ノーツ発生時間
                if (spawnDt > 0.0f)
                {
                    spawnDt -= Time.deltaTime;
                }
                if (spawnDt <= 0.0f)
                {
                    // Reloads the timer with one beat before spawning, so notes come once per
                    // beat.
                    spawnDt = GameManager.KAERU_TEMPO_DT;
                    // noteId counts 0 to 7 within a group, while the melody id steps once per
                    // group and wraps after 4. For example, the 20th note (total 19) has noteId 3
                    // and melody 2.
                    int noteId = spawnNoteTotal % GameManager.KAERU_NOTEGRP_COUNT;
                    if (noteId == 0) // この音符群の最初の音符のとき
                    {
                        this.spawnNeuroTagId = GetSpawnNeuroTagId();
                        this.spawnNoteMelodyId = (spawnNoteTotal / GameManager.KAERU_NOTEGRP_COUNT) % GameManager.KAERU_MELODY_COUNT;
                    }
                    Note newNote = this.SpawnNote(this.spawnNeuroTagId);
                    newNote.SetParam(this.spawnNeuroTagId, noteId, this.spawnNoteMelodyId, this.spawnNoteSpeed);
                    this.spawnNoteTotal++;
                }
                break;
            case EState.STOP:
                break;
            default:
                break;
        }
    }

    private void UpdateHeartbeat()
    {
        this.heartbeatDeltaTime += Time.deltaTime;
        // Falls linearly from 1 to 0 over one beat and is reset to 1 once a full beat has built
        // up. With a dt of 0.1 s, one frame lowers it by about 0.18.
        this.heartbeat = Mathf.Max((this.heartbeat - (Time.deltaTime / GameManager.KAERU_TEMPO_DT)), 0.0f);
        if (this.heartbeatDeltaTime >= GameManager.KAERU_TEMPO_DT)
        {
            this.heartbeat = 1.0f;
            this.heartbeatDeltaTime = 0.0f;
        }
    }
    
    /// <summary>
    /// Picks a random tag index and bumps it by one if it equals the previous group's, then clamps
    /// it into range. With 4 tags and a previous index of 3, a draw of 3 becomes 4 and clamps back
    /// to 3, so the top index can repeat.
    /// </summary>
    private int GetSpawnNeuroTagId()
    {
        int neuroTagId = 0;
        if (neuroTags.Count > 0)
        {
            neuroTagId = Random.Range(0, neuroTags.Count);
            if (neuroTagId == spawnNeuroTagId)
            {
                neuroTagId = spawnNeuroTagId + 1;
            }
        }
        neuroTagId = Mathf.Clamp(neuroTagId, 0, (neuroTags.Count - 1));
        return neuroTagId;
    }

    /// <summary>
    /// Places the note horizontally at its tag, at the height of the begin marker. An out-of-range
    /// id gives the world origin.
    /// </summary>
    private Vector3 GetSpawnNotePosition(int _tagId)
    {
        Vector3 outPos = Vector3.zero;
        if (_tagId >= 0 && _tagId < neuroTags.Count)
        {
            outPos = neuroTags[_tagId].transform.position;
            outPos.y = uiNoteBgn.transform.position.y;
        }
        return outPos;
    }

    /// <summary>
    /// 再利用または新規生成したNoteを返す.
    /// </summary>
    /// <param name="_tagId"></param>
    /// <returns></returns>
    public Note SpawnNote(int _tagId)
    {
        Note retNewNote = null;
        // With no prefab nothing is spawned and null is returned.
        if (prefabNote != null)
        {
            GameObject newNote = null;
            // Passing true includes inactive children, which is where spent notes are.
            Note[] notes = uiNoteParent.transform.GetComponentsInChildren<Note>(true);
            for (int i = 0; i < notes.Length; i++)
            {
                if (notes[i].isDestroy)
                {
                    // Clearing the flag here keeps a second spawn in the same frame from taking
                    // this note.
                    notes[i].isDestroy = false;
                    newNote = notes[i].gameObject;
                    break;
                }
            }
            if (newNote == null)
            {
                // worldPositionStays false keeps the prefab's local values under the parent. The
                // world position is set just after.
                newNote = GameObject.Instantiate(prefabNote, Vector3.zero, Quaternion.identity);
                newNote.transform.SetParent(uiNoteParent.transform, false);
            }

            newNote.SetActive(true);
            newNote.transform.position = this.GetSpawnNotePosition(_tagId);

            retNewNote = newNote.GetComponent<Note>();
        }
        return retNewNote;
    }

    public IEnumerator Play(float _delayDt)
    {
        this.delayDt = _delayDt;
        this.ownState = EState.DELAY;
        this.spawnDt = 0.0f;
        this.spawnNoteTotal = 0;
        this.spawnNoteMelodyId = 0;

        // *** サウンド
        SceneBase.soundManager.MuteMelody(true);
        SceneBase.soundManager.PlayBgm(SoundManager.ESoundType.Melody);

        // With the interval at zero, the rhythm track starts in the same frame as the melody.
        if (GameManager.MELODY_TO_RYHTHM_INTERVAL > 0.0f)
        {
            // メロディとリズムのタイミングがあわない場合
            yield return new WaitForSeconds(GameManager.MELODY_TO_RYHTHM_INTERVAL);
        }

        SceneBase.soundManager.PlayBgm(SoundManager.ESoundType.Ryhthm);
    }

    public void Stop()
    {
        this.delayDt = 0.0f;
        // In STOP, Update skips spawning but the heartbeat keeps running.
        this.ownState = EState.STOP;

        SceneBase.soundManager.StopBgm(SoundManager.ESoundType.Melody);
        SceneBase.soundManager.StopBgm(SoundManager.ESoundType.Ryhthm);
    }

    /// <summary>
    /// Leaves the state untouched; only the spawn timer and the heartbeat restart.
    /// </summary>
    public void ResetPlayParameter()
    {
        this.spawnDt = 0.0f;
        this.heartbeat = 1.0f;
        this.heartbeatDeltaTime = 0.0f;
    }
}

/*
 * A falling note that moves down at a set speed each frame. Once it passes below NoteManager's end
 * marker, it reports itself to SceneNotes, flags itself as spent and deactivates so NoteManager
 * can reuse it. Its scale pulses with the shared heartbeat.
 */
using UnityEngine;
using UnityEngine.UI;
using NextMind;

public class Note : MonoBehaviour
{
    public static int INVALID_VALUE = -1;

    [SerializeField]
    public int tagId = INVALID_VALUE;
    [SerializeField]
    public int noteId = INVALID_VALUE;
    [SerializeField]
    private int melodyId = INVALID_VALUE;
    [SerializeField]
    private float moveSpeed = 0.0f;

    private SceneNotes sceneNotes;

    public bool isDestroy { set; get; }

    // Use this for initialization
    void Start()
    {
        // GameObject.Find only finds active objects, so the SceneNotes object must be active when
        // a note first starts.
        sceneNotes = GameObject.Find("SceneNotes").GetComponent<SceneNotes>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!this.isDestroy)
        {
            // Update position.
            Vector3 nowPos = this.transform.position;
            nowPos.y = nowPos.y - (moveSpeed * Time.deltaTime);
            this.transform.position = nowPos;

            // Update state.
            Vector3 endPos = SceneBase.noteManager.uiNoteEnd.transform.position;
            if (this.transform.position.y < endPos.y)
            {
                // The report comes before deactivation, while the note's tag and note ids are
                // still set.
                Trigger();
                isDestroy = true;
                this.gameObject.SetActive(false);
            }
        }
        // Heartbeat runs from 1 down to 0 each beat, so the scale goes from 1.1 down to 1.0.
        this.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) + new Vector3(0.1f, 0.1f, 0.1f) * SceneBase.noteManager.heartbeat;
    }

    private void Trigger()
    {
        sceneNotes.OnNoteHit(this);
    }

    public void SetParam(int _tagId, int _noteId, int _melodyId, float _moveSpeed)
    {
        this.tagId = _tagId;
        this.melodyId = _melodyId;
        this.noteId = _noteId;
        this.moveSpeed= _moveSpeed;
    }
}

/*
 * Scene where notes fall and the player's focus decides whether the melody is heard. Start
 * triggers NoteManager.Play after a three-group delay. OnFocusedNeuroTag moves the focus marker,
 * frog and sound to the focused tag and stores its id. Each Note that reaches the end line calls
 * OnNoteHit, which unmutes the melody when the group's tag matches the stored focus and otherwise
 * mutes it and clears the focus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NextMind;
using NextMind.NeuroTags;

public class SceneNotes : SceneBase
{
    [SerializeField]
    private List<NeuroTag> neuroTags = new List<NeuroTag>(); //< neurotaglit

    [SerializeField]
    private Image imageFocus;
    [SerializeField]
    private Image focusedFrog;
    [SerializeField]
    private AudioSource audioFocus;

    private int focusedNeuroTagId = GameManager.INVALID_NEURO_TAG_ID;

    // Use this for initialization
    void Start()
    {
        if (imageFocus != null)
        {
            imageFocus.gameObject.SetActive(false);
        }

        noteManager.gameObject.SetActive(true);
        
        // Three groups of 8 beats gives 3 × 8 × 0.566 ≈ 13.6 s before spawning begins.
        float noteToStartTime = GameManager.KAERU_TEMPO_DT * GameManager.KAERU_NOTEGRP_COUNT * 3;
        StartCoroutine(SceneBase.noteManager.Play(noteToStartTime));
    }

    // Update is called once per frame
    void Update()
    {
        if (this.focusedFrog)
        {
            // The frog pulses between 1.1 and 1.0 with each beat.
            this.focusedFrog.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) + new Vector3(0.1f, 0.1f, 0.1f) * SceneBase.noteManager.heartbeat;
        }
    }


    public override void SetSceneActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    public void OnFocusedNeuroTag(int neuroTagId)
    {
        this.SetFocus(neuroTagId);
        Debug.Log(string.Format("*** Focused[{0}]", neuroTagId));
    }

    private void SetFocus(int neuroTagId)
    {
        // An out-of-range id changes nothing, so the previous focus and markers stay as they were.
        bool hasValidData = (neuroTagId >= 0) && (neuroTagId < neuroTags.Count);
        if (hasValidData)
        {
            this.focusedNeuroTagId = neuroTagId;
        }

        if (imageFocus != null)
        {
            if (hasValidData)
            {
                imageFocus.transform.position = neuroTags[neuroTagId].transform.position;
                imageFocus.gameObject.SetActive(hasValidData);

                var imageAnim = imageFocus.GetComponent<Animator>();
                if (imageAnim != null)
                {
                    imageAnim.SetBool("FocusOn", hasValidData);
                }
            }
        }

        if (focusedFrog != null)
        {
            if (hasValidData)
            {
                focusedFrog.transform.position = neuroTags[neuroTagId].transform.position;
                focusedFrog.gameObject.SetActive(hasValidData);
            }
        }

        if ((audioFocus) && (hasValidData))
        {
            audioFocus.Play();
        }
    }

    private void UnsetFocus()
    {
        // Resetting to the invalid id means no tag matches until the player focuses again.
        this.focusedNeuroTagId = GameManager.INVALID_NEURO_TAG_ID;

        if (imageFocus != null)
        {
            imageFocus.gameObject.SetActive(false);
        }

        if (focusedFrog)
        {
            focusedFrog.gameObject.SetActive(false);
        }
    }

    public void OnNoteHit(Note note)
    {
        // Only a group's first note decides, and its tag is the group's tag. Since a note crosses
        // in one group's time, that note reaches the end line about when the next group starts
        // spawning.
        if ((note.tagId != Note.INVALID_VALUE) && (note.noteId == 0))
        {
            if (this.focusedNeuroTagId == note.tagId)
            {
                SceneBase.soundManager.MuteMelody(false);
            }
            else
            {
                SceneBase.soundManager.MuteMelody(true);
                UnsetFocus();
            }
        }

    }
}

/*
 * Base for every scene object. Awake fills static references to the game, sound and note managers,
 * which subclasses and other scripts such as Note and FrogModel read through SceneBase.
 */
using UnityEngine;

public class SceneBase : MonoBehaviour
{
    [SerializeField]
    private GameManager.ESceneType ownSceneType = GameManager.ESceneType.None;
    public GameManager.ESceneType SceneType { get { return ownSceneType; } }

    public static GameManager gameManager;
    public static SoundManager soundManager;
    public static NoteManager noteManager;

    void Awake()
    {
        // Only the first SceneBase to wake does the search, and passing true to FindObjectOfType
        // also finds inactive objects. A miss is logged and the field is left null.
        if (gameManager == null)
        {
            gameManager = GameObject.FindObjectOfType<GameManager>(true);
            if (gameManager == null)
            {
                Debug.Log("*** ERROR: gameManager is null.");
            }
        }

        if (soundManager == null)
        {
            soundManager = GameObject.FindObjectOfType<SoundManager>(true);
            if (soundManager == null)
            {
                Debug.Log("*** ERROR: soundManager is null.");
            }
        }

        if (noteManager == null)
        {
            noteManager = GameObject.FindObjectOfType<NoteManager>(true);
            if (noteManager == null)
            {
                Debug.Log("*** ERROR: noteManager is null.");
            }
        }
    }

    /// <summary>
    /// Does nothing here; each scene overrides it to show or hide itself.
    /// </summary>
    public virtual void SetSceneActive(bool active)
    {

    }
}

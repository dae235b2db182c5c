/*
 * Holds the game-wide timing constants and switches between scene objects kept in one list,
 * showing only the one whose index equals the chosen ESceneType. Awake keeps this object alive
 * across scene loads, and Start opens the boot scene. Later scene objects call ChangeScene and
 * GetCurrentScene through the static reference that SceneBase keeps.
 */
using System.Collections.Generic;
using UnityEngine;
using NextMind;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    private List<SceneBase> sceneList = new List<SceneBase>(); //< scenelit

    public static readonly int KAERU_BEAT_PER_MITUNE = 106;
    public static readonly float KAERU_BEAT_PER_SECOND = KAERU_BEAT_PER_MITUNE / 60.0f;
    public static readonly int KAERU_NOTEGRP_COUNT = 8;
    public static readonly int KAERU_MELODY_COUNT = 4;
    public static readonly float MELODY_TO_RYHTHM_INTERVAL = 0.0f; //< sec

    /// <summary>
    /// Seconds per beat: at 106 beats per minute this is 60 / 106 ≈ 0.566 s, so one eight-note
    /// group lasts about 4.53 s.
    /// </summary>
    public static readonly float KAERU_TEMPO_DT = (1.0f / KAERU_BEAT_PER_SECOND);

    public static readonly int INVALID_NEURO_TAG_ID = -1;

    /// <summary>
    /// 最初に開かれるシーン.
    /// </summary>
    public static readonly ESceneType KAERU_BOOT_SCENE = ESceneType.Calibration;

    /// <summary>
    /// シーン名
    /// </summary>
    public enum ESceneType
    {
        None = -1,
        Calibration,
        Select,
        Notes,
        Kaeru,
        Piano,
    }

    /// <summary>
    /// Starts at None so that the boot call in Start is never skipped as a repeat.
    /// </summary>
    private ESceneType currentSceneType = ESceneType.None;

    public ESceneType CurrentSceneType { get { return currentSceneType; } }

    /// <summary>
    /// 初期化関数
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// 更新前の前半である処理を行う
    /// </summary>
    void Start()
    {
        ChangeScene(KAERU_BOOT_SCENE);
    }

    /// <summary>
    /// 毎フレーム呼ばれる
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// シーン切り替え
    /// </summary>
    /// <param name="_scene_type"></param>
    public void ChangeScene(ESceneType _scene_type)
    {
        if (currentSceneType == _scene_type)
        {
            return;
        }
        currentSceneType = _scene_type;

        // List order must follow the enum: index 0 is Calibration, 1 Select, 2 Notes, 3 Kaeru and
        // 4 Piano. None (-1) matches no index and hides every scene.
        for (int i = 0; i < sceneList.Count; i++)
        {
            sceneList[i].SetSceneActive(i == (int)_scene_type);
        }
    }

    public SceneBase GetCurrentScene()
    {
        SceneBase result = null;
        int sceneIndex = (int)currentSceneType;
        // Returns null for None or for a type past the end of the list.
        if (sceneIndex >= 0 && sceneIndex < sceneList.Count)
        {
            result = sceneList[sceneIndex];
        }
        return result;
    }

    public void Exit()
    {
        Application.Quit();
    }
}

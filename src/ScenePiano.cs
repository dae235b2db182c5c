/*
 * Piano scene that only controls sound. OnGameStart sets the sound state to Play, OnGameStop sets
 * it to Stop, and OnBackCalibration stops sound and returns to the Calibration scene. Its Update
 * switch has no action in any state.
 */
using System.Collections.Generic;
using UnityEngine;
using NextMind;
using NextMind.NeuroTags;

public class ScenePiano : SceneBase
{
    [SerializeField]
    private List<NeuroTag> neuroTags = new List<NeuroTag>(); //< neurotaglit

    public enum EGameState
    {
        None = 0,
        Ready,
        Start,
    }
    private EGameState gameState = EGameState.None;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        switch (gameState)
        {
            case EGameState.None:
                break;
            case EGameState.Ready:
                break;
            case EGameState.Start:
                break;
        }
    }


    /// <summary>
    /// Shows or hides this object only; no other state is reset.
    /// </summary>
    public override void SetSceneActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    #region Callback from SceneRoot.OnGameStart()
    public void OnGameStart()
    {
        // All three callbacks return early when a shared manager is missing, leaving sound and
        // scene unchanged.
        if ((gameManager == null) || (soundManager == null))
        {
            return;
        }

        // サウンド再生
        SceneBase.soundManager.ChgangeState(SoundManager.ESoundState.Play);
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
    }
    #endregion

    public void OnBackCalibration()
    {
        if ((gameManager == null) || (soundManager == null))
        {
            return;
        }

        // サウンド停止
        SceneBase.soundManager.ChgangeState(SoundManager.ESoundState.Stop);

        // キャリブレーションに戻る
        SceneBase.gameManager.ChangeScene(GameManager.ESceneType.Calibration);
    }
}

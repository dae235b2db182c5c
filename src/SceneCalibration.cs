/*
 * Calibration scene that shows or hides itself together with its calibration manager, and lets a
 * skip button jump to the Select scene.
 */
using UnityEngine;
using NextMind.Calibration;

public class SceneCalibration : SceneBase
{
    [SerializeField]
    private CalibrationManager _calibrationManager;

    // SceneActiveでシーン状態を切り替える
    public override void SetSceneActive(bool _active)
    {
        this.gameObject.SetActive(_active);

        if (_calibrationManager != null)
        {
            _calibrationManager.gameObject.SetActive(_active);
        }
    }

    public void OnButtonSkip()
    {
        gameManager.ChangeScene(GameManager.ESceneType.Select);
    }
}

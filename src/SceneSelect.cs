/*
 * Handles the scene-select screen's buttons. Each click handler stops sound through the shared
 * sound manager and then asks the game manager to switch to the Notes, Kaeru, Piano or Calibration
 * scene, and the screen is shown or hidden by toggling its whole game object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// シーン選択シーンのスクリプトです
/// </summary>
public class SceneSelect : SceneBase
{
    //=========================================================
	//	メソッド(override Unity組み込み関数)
	//=========================================================
    
	/// <summary>
	/// 初更新処理.
	/// </summary>
    void Start()
    {   
    }

    /// <summary>
	/// 毎フレーム更新処理.
	/// </summary>
    void Update()
    {  
    }

	//=========================================================
	//	メソッド
	//=========================================================

	/// <summary>
	/// シーンアクティブを設定.
	/// </summary>
	/// <param name="active">アクティブフラグ (bool)</param>
    public override void SetSceneActive( bool active )
    {
		// Deactivating the object also stops Unity from calling this component's Update until it
		// is shown again.
		gameObject.SetActive( active );
    }
 
    /// <summary>
	/// Notesボタン押下時の処理.
	/// </summary>  
	public void OnClickNotes()
	{
		// Both managers are inherited from SceneBase; if either is not yet set, the click does
		// nothing instead of calling a missing manager.
		if( gameManager == null || soundManager == null )
		{
			return;
		}
        
		// Sound is stopped while this scene is still current, before the switch; if sound is
		// already stopped, ChgangeState returns without doing anything.
		soundManager.ChgangeState( SoundManager.ESoundState.Stop );
        gameManager.ChangeScene( GameManager.ESceneType.Notes );
	}
    
    /// <summary>
	/// Kaeruボタン押下時の処理.
	/// </summary>
	public void OnClickKaeru()
	{
		if( gameManager == null || soundManager == null )
		{
			return;
		}
        
		soundManager.ChgangeState( SoundManager.ESoundState.Stop );
        gameManager.ChangeScene( GameManager.ESceneType.Kaeru );
	}
    
    /// <summary>
	/// Pianoボタン押下時の処理.
	/// </summary>
	public void OnClickPiano()
	{
		if( gameManager == null || soundManager == null )
		{
			return;
		}
        
		soundManager.ChgangeState( SoundManager.ESoundState.Stop );
        gameManager.ChangeScene( GameManager.ESceneType.Piano );
	}

    /// <summary>
	/// 戻るボタン押下時の処理.
	/// </summary>  
	public void OnClickBack()
	{
		if( gameManager == null || soundManager == null )
		{
			return;
		}
        
		soundManager.ChgangeState( SoundManager.ESoundState.Stop );
        // Back always goes to the Calibration scene, not to whichever scene came before.
        gameManager.ChangeScene( GameManager.ESceneType.Calibration );
	}
}

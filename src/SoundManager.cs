/*
 * Keeps BGM playback and the Kaeru scene's tempo display in one object that survives scene loads.
 * ChgangeState is the only place the Stop/Play state changes: it starts or stops the melody and
 * rhythm Timeline directors together and then resets the tempo. While playing in the Kaeru scene,
 * Update adds frame time, and every KAERU_TEMPO_DT seconds it advances a counter that wraps at
 * KAERU_NOTEGRP_COUNT. It then redraws a star string and, if SetKaeruImage turned them on, the
 * frog images. The directors are only found in Start, so play calls made before Start reach no
 * director.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.Playables;
using System.Collections.Generic;

/// <summary>
/// サウンド管理クラス
/// </summary>
public class SoundManager : MonoBehaviour
{
    //=========================================================
	//	列挙型
	//=========================================================

    /// <summary>
	/// サウンドタイプ列挙型
	/// </summary>
    public enum ESoundType
    {
        /// <summary>
        /// PlayBgm and StopBgm use these values only to choose the rhythm or the melody director.
        /// </summary>
        Ryhthm = 0,   // リズム
        Melody,       // メロディ
    }

    /// <summary>
	/// サウンド状態列挙型
	/// </summary>
    public enum ESoundState
    {
        Stop = 0,   // 停止中
        Play,       // 再生中
    }
    
	//=========================================================
	//	メンバー変数
	//=========================================================

    private ESoundState soundState = ESoundState.Stop;     // サウンド状態
    /// <summary>
    /// Beats are only drawn, as stars and frog images alike, when this text is assigned.
    /// </summary>
    [SerializeField] private UnityEngine.UI.Text textTempoCounter = null; // サウンドのテンポカウンタ
    /// <summary>
    /// Seconds gathered toward the next beat; any time beyond the beat length is carried over when
    /// a beat fires.
    /// </summary>
    private float tempoDt = 0.0f;         // テンポ経過時間
    private int tempoCounter = 0;         // テンポカウント数
    [SerializeField] private List<Image> frogImages = new List<Image>();  // カエルのイメージリスト
    [SerializeField] private GameObject timelineMelody = null;
    [SerializeField] private GameObject timelineRyhthm = null;
    private PlayableDirector melodyDirector = null;
    private PlayableDirector rhythmDirector = null;
    /// <summary>
    /// Set by SetKaeruImage and cleared by initTempo once it has been applied.
    /// </summary>
    private bool frogImageDisplay = false;
    /// <summary>
    /// Static, so one count is shared by every instance.
    /// </summary>
    private static int signalCount = 0;
    
    /// <summary>
    /// サウンド状態プロパティ
    /// </summary>
    public ESoundState SoundState
    {
        get{ return soundState; }
    }

    /// <summary>
    /// テンポカウンタープロパティ
    /// </summary>
    public int TempoCounter
    {
        get{ return tempoCounter; }
    }

    //=========================================================
	//	メソッド(override Unity組み込み関数)
	//=========================================================

    /// <summary>
	/// 初更新処理.
	/// </summary>
    void Start()
    {
        // 破棄しないオブジェクトに設定
        DontDestroyOnLoad( this );

		if( timelineMelody != null )
		{
			melodyDirector = timelineMelody.GetComponent<PlayableDirector>();
		}
		if( timelineRyhthm != null )
		{
			rhythmDirector = timelineRyhthm.GetComponent<PlayableDirector>();
		}

        // サウンドの状態を初期化
        ChgangeState( ESoundState.Stop );
    }

    /// <summary>
	/// 毎フレーム更新処理.
	/// </summary>
    void Update()
    {
        // サウンドのテンポを更新
        updateTempo();
    }

    //=========================================================
	//	メソッド(Public)
	//=========================================================

    /// <summary>
	/// サウンドタイプを指定しBGMを再生.
	/// </summary>
	/// <param name="_type">サウンドタイプ (ESoundType)</param>	
	public void PlayBgm( ESoundType _type )
	{
		// Stays null for a type the switch does not handle, so nothing is played.
		PlayableDirector director = null;

        // 指定タイプを選択
        switch( _type )
        {
			// リズム
			case ESoundType.Ryhthm:
			director = rhythmDirector;
			break;
				
			// メロディー
			case ESoundType.Melody:
			director = melodyDirector;
			break;
		}
		// BGMを再生
		if( director != null )
		{
			director.Play();
		}
	}

    /// <summary>
	/// サウンドタイプを指定しBGMを停止.
	/// </summary>
	/// <param name="_type">サウンドタイプ (ESoundType)</param>
	public void StopBgm( ESoundType _type )
	{
		PlayableDirector director = null;

        // 指定タイプを選択
        switch( _type )
        {
			// リズム
			case ESoundType.Ryhthm:
			director = rhythmDirector;
			break;
				
			// メロディー
			case ESoundType.Melody:
			director = melodyDirector;
			break;
		}
		// BGMを停止
		if( director != null )
		{
			director.Stop();
		}
	}

    /// <summary>
	/// サウンド状態を変更.
	/// </summary>
	/// <param name="_state">サウンド状態 (ESoundState)</param>
    public void ChgangeState( ESoundState _state )
    {
        // 状態が同じであり処理しない
        if( soundState == _state )
        {
            // Returning early also skips initTempo, so asking for the current state again does not
            // reset the tempo.
            return;
        }
        
        // 状態を保持
        soundState = _state;
        
        //-----------------------------------
        // 状態に応じて再生・停止
        //-----------------------------------
        if( soundState == ESoundState.Play )
        {
			// Both timelines are started in the same call, so they begin together.
			PlayBgm( ESoundType.Melody );
			PlayBgm( ESoundType.Ryhthm );
        }
        else if( soundState == ESoundState.Stop )
        {
            StopBgm( ESoundType.Melody );
   			StopBgm( ESoundType.Ryhthm );
        }
        
        // テンポ初期化
        initTempo();
    }
    
	/// <summary>
	/// メロディーのミュート.
	/// </summary>
	/// <param name="mute">ミュートフラグ (bool)</param>
    public void MuteMelody( bool mute )
    {
        // Only the AudioSource on the melody object is muted; its director is not stopped.
        if( timelineMelody != null )
        {
			AudioSource source = timelineMelody.GetComponent<AudioSource>();
			
			if( source != null )
			{
				source.mute = mute;
			}
		}
	}
    
    //=========================================================
	//	メソッド(Private)
	//=========================================================

    /// <summary>
	/// テンポを初期化.
	/// </summary>
    private void initTempo()
    {
	    // Outside the Kaeru scene the counter and images are left as they are.
	    if( SceneBase.gameManager.GetCurrentScene().SceneType != GameManager.ESceneType.Kaeru )
	    {
			return;
		}
		
	    // サウンドのテンポを初期化
        tempoDt = 0.0f;
        tempoCounter = 0;
        
        for( int i = 0; i < frogImages.Count; i++)
        {
            // The flag is still set at this point: with images on and three frogs, frog 0 is shown
            // and frogs 1 and 2 are hidden.
            frogImages[i].gameObject.SetActive( frogImageDisplay && i == 0 );
        }
        
                // Because of this reset, SetKaeruImage(true) has to be called again after each
                // state change in the Kaeru scene for frogs to appear on later beats.
                frogImageDisplay = false;

    }

    /// <summary>
	/// サウンドのテンポを更新.
	/// </summary>
    private void updateTempo()
    {
		if( SceneBase.gameManager.GetCurrentScene().SceneType != GameManager.ESceneType.Kaeru )
		{
			return;
		}

        // 再生中でない、またはビート数が0以下なら処理しない
        if ( soundState != ESoundState.Play || GameManager.KAERU_BEAT_PER_MITUNE <= 0 )
        {
            // KAERU_BEAT_PER_MITUNE is only checked for being positive; the beat length comes from
            // KAERU_TEMPO_DT.
            return;
        }
        
        // テンポの経過時間を更新
        tempoDt += Time.deltaTime;

		// テンポの経過時間が基準以上なら
        if( tempoDt >= GameManager.KAERU_TEMPO_DT )
        {
            // テンポの経過時間を減算
            tempoDt -= GameManager.KAERU_TEMPO_DT;

            // テンポカウンター更新
            tempoCounter++;
            
            // テンポカウンターがBGMのビート数以上なら初期化
            if( tempoCounter >= GameManager.KAERU_NOTEGRP_COUNT )
            {
                // With KAERU_NOTEGRP_COUNT at 8, the counter runs 1 to 7 and the eighth beat sets
                // it back to 0. At most one beat is counted per frame.
                tempoCounter = 0;
            }
            
            if( textTempoCounter != null )
            {
                for(int i = 0; i < frogImages.Count; i++)
                {
                   frogImages[i].gameObject.SetActive( frogImageDisplay && i == 0 );
                }
                
                string textTempo = "";
                // A counter of 5 gives six stars, with a space after every fourth: "**** **".
                for( int i = 0; i <= tempoCounter; i++)
                {
                    textTempo += "*";
                    if ((i + 1) % 4 == 0)
                    {
                        textTempo += " ";
                    }
                    // With images on, a frog is lit for each beat up to the counter, so a counter
                    // of 2 shows frogs 0 to 2; beats beyond the image list light nothing.
                    if( frogImageDisplay && i >= 0 && i < frogImages.Count )
                    {
                        frogImages[i].gameObject.SetActive( true );
                    }
                }
                
                textTempoCounter.text = textTempo;
            }
        }
    }

    /// <summary>
	/// カエルのイメージ表示設定.
	/// </summary>
    public void SetKaeruImage(bool display)
    {
       // Takes effect at the next beat redraw or initTempo call.
       frogImageDisplay = display;
    }
    
    public void OnSignalReceivedBgmPlayEnd()
    {
        // The count is logged before it is raised, so the first call prints 0.
        Debug.Log( $"**** Signaled[{signalCount}]" );
        signalCount++;
		// Uses the note manager held statically by SceneBase to reset its playback settings when
		// the BGM ends.
		SceneBase.noteManager.ResetPlayParameter();
    }
}

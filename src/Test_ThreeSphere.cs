using UnityEngine;
using NextMind;

/// <summary>
/// テスト用スフィアの動かすスクリプトです
/// </summary>
public class Test_ThreeSphere : MonoBehaviour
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

    /// <summary>
	/// 赤色のオブジェクトに変更します
	/// </summary>
    private void ChangeSphereColorRed()
    {
    }
}

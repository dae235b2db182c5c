using UnityEngine;

public class FrogModel : MonoBehaviour
{
    private Vector3 spawnPosition = Vector3.zero;
    private float angleFrog = 0.0f;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        angleFrog += Time.deltaTime;
        this.transform.localRotation = Quaternion.Euler(-30f, 180f, angleFrog);
        this.transform.localScale = new Vector3(10.0f, 10.0f, 10.0f) + new Vector3(1.0f, 1.0f, 1.0f) * SceneBase.noteManager.heartbeat;
    }
}

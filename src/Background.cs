/*
 * Scales all background sprites uniformly so they span twice the camera's visible width.
 */
using UnityEngine;

public class Background : MonoBehaviour {

    public Camera BGCamera;
    public Transform[] BG;

	void Start () {
        // The short side is divided by the long side. For 1080x1920 this gives 0.5625, so an
        // orthographicSize of 5 yields a width of 5.625 units.
        float screenRatio = (float)Mathf.Min(Screen.width, Screen.height) / (float)Mathf.Max(Screen.width, Screen.height);
        float screenWidth = BGCamera.orthographicSize * 2f * screenRatio;

        float scaleRatio = screenWidth / BG[0].GetComponent<SpriteRenderer>().bounds.size.x;
        foreach (Transform t in BG)
        {
            t.localScale = new Vector3(scaleRatio*2f, scaleRatio * 2f, scaleRatio * 2f);
        }
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Draws a spinning texture through immediate-mode GUI while isShow is true.
/// </summary>
public class NetIndicator : MonoBehaviour
{
    private bool _isShow;

    public bool isShow
    {
        get { return _isShow; }

        set { _isShow = value; }
    }

    public int      rotAngle;
    public Vector2  pivotPoint;
    public Texture aTexture;
    public string url = "http://img.gamecdn.example/v1/temp/spinner_328.png";

    IEnumerator Start()
    {
        //Initialize w/WWW for download
        WWW www = new WWW(url);

        //Wait for download to complete
        yield return www;

        //Keep the downloaded texture, unless the download failed, and rotate around the screen centre
        if (string.IsNullOrEmpty(www.error))
            aTexture = www.texture;
        // Set once, after the download finishes. Until then rotation is around the zero point.
        pivotPoint = new Vector2(Screen.width / 2, Screen.height / 2);
    }
    
    void Update()
    {
    }

    void OnGUI()
    {
        if (isShow)
        {
            GUIUtility.RotateAroundPivot(rotAngle, pivotPoint);
            // Adds 4 degrees per OnGUI call, and Unity may call OnGUI several times a frame.
            rotAngle += 4;

            if (aTexture != null)
            {
                // A 32 by 32 rect offset by half its size, so it is centred.
                GUI.DrawTexture(new Rect(Screen.width / 2 - 16, Screen.height / 2 - 16, 32, 32), aTexture);
            }
        }
    }
}

/*
 * At Start, sets the main camera's orthographic size by matching the exact screen width and height
 * against a fixed table of portrait resolutions. Unlisted resolutions, and listed ones with empty
 * branches, keep the camera's existing size. It runs only once, so later resolution changes are
 * not applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICanvasAdptiveCom : MonoBehaviour
{
    CanvasScaler scaler;
    Camera mainCamera;

    void Awake()
    {
        scaler = transform.GetComponent<CanvasScaler>();
        mainCamera = Camera.main;
    }
    void Start()
    {
        ResetScaler();
    }

    void ResetScaler()
    {       
        // The match requires exact equality. 1080x2160 gets 6.0, but 1080x1920 hits an empty
        // branch and 1280x720 matches nothing.
        if (Screen.width == 720 && Screen.height == 1280)
        {
        }
        //vivo_X9
        else if (Screen.width == 750 && Screen.height == 1366)
        {
        }
        //vivo_X9
        else if (Screen.width == 720 && Screen.height == 1344)
        {
            SetCamera(6.0f);
        }
        //vivo_X9
        else if (Screen.width == 720 && Screen.height == 1384)
        {
            SetCamera(6.0f);
        }
        //vivo_Z1
        else if (Screen.width == 720 && Screen.height == 1396)
        {
            SetCamera(6.0f);
        }
        //vivo_Z3
        else if (Screen.width == 1080 && Screen.height == 1920)
        {
        }
        //oppo r11
        else if (Screen.width == 720 && Screen.height == 1520)
        {
            SetCamera(6.3f);
        }
        //oppo r9
        else if (Screen.width == 1080 && Screen.height == 2160)
        {
            SetCamera(6.0f);
        }
        //oppo r11s
        else if (Screen.width == 1080 && Screen.height == 2248)
        {
            SetCamera(6.3f);
        }
        //vivo_nex
        else if (Screen.width == 1080 && Screen.height == 2316)
        {
            SetCamera(6.3f);
        }
        //oppo findx
        else if (Screen.width == 1080 && Screen.height == 2280)
        {
            SetCamera(6.0f);
        }
        else if (Screen.width == 1125 && Screen.height == 2436)
        {
            SetCamera(6.3f);
        }
        else if (Screen.width == 1440 && Screen.height == 2560)
        {
            SetCamera(5.2f);
        }
        else if (Screen.width == 1440 && Screen.height == 2880)
        {
            SetCamera(6.0f);
        }
    }

    void SetCamera(float value)
    {
        // Reads Camera.main on each call, which is null when no enabled camera is tagged
        // MainCamera. orthographicSize only has an effect on orthographic cameras.
        Camera.main.orthographicSize = value;
    }
}

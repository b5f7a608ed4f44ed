/*
 * Once enabled, saves a PNG of the full screen to the persistent data folder under a timestamped
 * file name.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class CaptureScreenShot : MonoBehaviour 
{
    private void OnEnable()
    {
        StartCoroutine(ScreenShot());
    }

    IEnumerator ScreenShot()
    {
        // It waits for the end of the frame so that the screen is fully rendered before ReadPixels
        // copies it.
        yield return new WaitForEndOfFrame();

        var tex = new Texture2D(Screen.width,Screen.height, TextureFormat.RGB24, true);
        tex.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0,true);
        tex.Apply();

        var imageByte = tex.EncodeToPNG();
        DestroyImmediate(tex);
        var filename = System.DateTime.Now.ToString("yyyyMMdd_HHmm_ss")+".png";
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), imageByte);
    }
}

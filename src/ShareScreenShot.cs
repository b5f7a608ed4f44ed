using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

public class ShareScreenShot : MonoBehaviour
{
    public static ShareScreenShot instance;

    public CaptureScreenShot capture;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Enabling the capture saves the screen; the newest PNG then goes to the share sheet.
    /// </summary>
    public void ButtonShare()
    {
        this.capture.enabled = false;
        this.capture.enabled = true;
        StartCoroutine(Share());
    }

    IEnumerator Share()
    {
        yield return new WaitForEndOfFrame();

        var file = new DirectoryInfo(Application.persistentDataPath).GetFiles("*.png")
            .OrderBy(e => e.LastWriteTimeUtc).Last();
        ShareSheet.Share(file.FullName);
    }
}

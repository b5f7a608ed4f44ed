/*
 * Shows the "video" ad placement on request, but skips any request made less than AdInterval
 * seconds of game time after the last shown ad or ResetTime call.
 */
using UnityEngine;
using UnityEngine.Advertisements;

[Singleton(CreateInstance = true, DontDestroyOnLoad = true)]
public class admobdemo : SingletonBehaviour<admobdemo>
{
    // Least number of seconds between two ads.
    const float AdInterval = 60f;

    /// <summary>
    /// Starting one interval in the past lets a request at time zero already pass the check.
    /// </summary>
    private float lastAdTime = -AdInterval;

    public void ResetTime()
    {
        this.lastAdTime = Time.time;
    }

    public void ShowIntersitial()
    {
        if (Time.time - this.lastAdTime < AdInterval)
        {
            return;
        }

        Advertisement.Show("video", null);
        ResetTime();
    }
}

// Stand-in for the Unity Ads plug-in (ad service): initialized and ready; Show "plays" the ad at
// once and reports Finished. Only a test's own call to SetReady(false) makes it not ready.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool ready = true;

        public static bool isInitialized { get { return true; } }
        public static List<string> Shown { get; } = new List<string>();

        public static void SetReady(bool value) { ready = value; }

        public static bool IsReady(string placementId) { return ready; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (ready)
            {
                Debug.Log("Ads: showing " + placementId);
                Shown.Add(placementId);
            }
            showOptions?.resultCallback?.Invoke(ready ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}

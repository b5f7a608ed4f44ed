// Stand-in for the device's share sheet: it logs the file that it was handed and keeps its path.
using UnityEngine;

public static class ShareSheet
{
    public static string LastShared { get; private set; }

    public static void Share(string path)
    {
        LastShared = path;
        Debug.Log("Share sheet: " + path);
    }
}

using System.IO;
using UnityEngine;

/// <summary>
/// Saved settings, one JSON file a category under the persistent data path.
/// </summary>
public class LocalPrefs
{
    public class Category
    {
        public void Save()
        {
            File.WriteAllText(PathOf(GetType()), JsonUtil.ObjectToJson(this));
        }
    }

    public class Sound : Category
    {
        public bool m_bBGMMute;
        public bool m_bFXMute;
    }

    /// <summary>
    /// The saved category, or a new one where none was saved.
    /// </summary>
    public static T GetCategory<T>() where T : Category, new()
    {
        var category = new T();
        var path = PathOf(typeof(T));
        if (File.Exists(path))
        {
            JsonUtil.JsonToObject(category, File.ReadAllText(path));
        }

        return category;
    }

    static string PathOf(System.Type type)
    {
        return Path.Combine(Application.persistentDataPath, type.Name + ".json");
    }
}

using UnityEngine;

using LitJson;
using System.Reflection;

/// <summary>
/// LitJson에 대한 유틸 입니다.
/// 꼭 LitJson을 사용하지 않고도 확장해서 사용할 수 있습니다.
/// </summary>
public class JsonUtil
{

    /// <summary>
    /// JsonData에서 원하는키의 값을 찾아 value에 대입해줍니다.
    /// </summary>
    public static bool GetInt(JsonData jsonData, string key, ref int value)
    {
        // On false, value keeps what the caller passed in.
        if (!jsonData.Keys.Contains(key))
        {
            return false;
        }

        // Only an int is accepted; a number LitJson read as long or double returns false.
        if (!jsonData[key].IsInt)
        {
            return false;
        }

        value = (int)jsonData[key];

        return true;
    }


    /// <summary>
    /// JsonData에서 원하는키의 값을 찾아 value에 대입해줍니다.
    /// </summary>
    public static bool GetDouble(JsonData jsonData, string key, ref double value)
    {
        if (!jsonData.Keys.Contains(key))
        {
            return false;
        }

        // LitJson reads 5 as int, so only a literal such as 5.0 passes this check.
        if (!jsonData[key].IsDouble)
        {
            return false;
        }

        value = (double)jsonData[key];

        return true;
    }

    /// <summary>
    /// JsonData에서 원하는키의 값을 찾아 value에 대입해줍니다.
    /// </summary>
    public static bool GetString(JsonData jsonData, string key, ref string value)
    {
        if (!jsonData.Keys.Contains(key))
        {
            return false;
        }

        if (!jsonData[key].IsString)
        {
            return false;
        }

        value = (string)jsonData[key];

        return true;
    }

    /// <summary>
    /// JsonData에서 원하는키의 값을 찾아 value에 대입해줍니다.
    /// </summary>
    public static bool GetObject(JsonData jsonData, string key, ref JsonData value)
    {
        if (!jsonData.Keys.Contains(key))
        {
            return false;
        }

        if (!jsonData[key].IsObject)
        {
            return false;
        }

        value = jsonData[key];

        return true;
    }

    /// <summary>
    /// JsonData에서 원하는키의 값을 찾아 value에 대입해줍니다.
    /// </summary>
    public static bool GetLong(JsonData jsonData, string key, ref long value)
    {
        if (!jsonData.Keys.Contains(key))
        {
            return false;
        }

        // Accepts int as well; 42 becomes "42" and then 42L.
        if (!jsonData[key].IsLong && !jsonData[key].IsInt)
        {
            return false;
        }

        value = long.Parse(jsonData[key].ToString());

        return true;
    }

    /// <summary>
    /// 해당 객체에 Json을 오브젝트에 파싱합니다.
    /// </summary>
    public static void JsonToObject(object obj, string jsonString)
    {
        JsonData rootObj = JsonMapper.ToObject(jsonString);

        System.Type type = obj.GetType();

        // Only public instance fields are read; properties and non-public fields are skipped.
        System.Reflection.FieldInfo[] fields = type.GetFields();

        // 모든 필드들에 대하여
        for (int i = 0; i < fields.Length; ++i)
        {
            _SetField(fields[i].Name, rootObj, obj);
        }
    }

    /// <summary>
    /// JsonData와 Object를 통해 멤버 데이터를 초기화 해줍니다.
    /// </summary>
    public static void JsonToObject(JsonData oJson, object obj)
    {
        System.Type type = obj.GetType();

        System.Reflection.FieldInfo[] fields = type.GetFields();

        // 모든 필드들에 대하여
        for (int i = 0; i < fields.Length; ++i)
        {
            // Each field is looked up by its exact name as the JSON key.
            _SetField(fields[i].Name, oJson, obj);
        }
    }

    /// <summary>
    /// 해당 객체에서 Json으로 파싱합니다.
    /// </summary>
    public static string ObjectToJson(object obj)
    {
        return JsonMapper.ToJson(obj);
    }

    /// <summary>
    /// JsonData를 로딩합니다.
    /// </summary>
    public static bool Load(object obj, JsonData root)
    {
        // 객체가 입력되지 않았을 경우 패스
        if (!root.IsObject)
            return false;

        System.Type type = obj.GetType();

        FieldInfo[] fields = type.GetFields();

        foreach (System.Reflection.FieldInfo fieldInfo in fields)
        {
            // A field whose key is missing keeps its current value.
            if (!root.Keys.Contains(fieldInfo.Name))
                continue;

            System.Type subType = fieldInfo.FieldType;

            // 멤버가 원시 타입이나 문자열일 경우
            if (subType.IsPrimitive || subType == typeof(string))
            {
                object value = System.Convert.ChangeType(root[fieldInfo.Name].ToString(), fieldInfo.FieldType);

                fieldInfo.SetValue(obj, value);
            }
            // 리스트가 들어왔을 경우
            else if (subType.IsArray)
            {
                // A JSON value that is not an array leaves an array field unchanged.
                if (!root[fieldInfo.Name].IsArray)
                    continue;

                // The field is replaced by a new array sized to the JSON array; an element that is
                // not a JSON object stays at its default.
                var newValue = System.Array.CreateInstance(subType.GetElementType(), root[fieldInfo.Name].Count);
                for (int i = 0; i < root[fieldInfo.Name].Count; ++i)
                {
                    object value = System.Activator.CreateInstance(subType.GetElementType());
                    Load(value, root[fieldInfo.Name][i]);
                    newValue.SetValue(value, i);
                }

                fieldInfo.SetValue(obj, newValue);
            }
            else
            {
                // Other field types are created with Activator.CreateInstance and filled
                // recursively, so they need a public parameterless constructor.
                object value = System.Activator.CreateInstance(subType);

                Load(value, root[fieldInfo.Name]);

                fieldInfo.SetValue(obj, value);
            }
        }

        return true;
    }

    /// <summary>
    /// JsonData와 Object를 통해 멤버 데이터를 초기화 해줍니다.
    /// </summary>
    private static void _SetField(string _strFieldName, JsonData _oJson, object obj)
    {
        // The name comes from the same type's GetFields, so info is found here.
        System.Reflection.FieldInfo info = obj.GetType().GetField(_strFieldName);

        if (_oJson == null)
            return;


        object outData;

        // The field is set only when TryGetValue returns true, which may still set it to null.
        if (_oJson.TryGetValue(_strFieldName, info, out outData))
            info.SetValue(obj, outData);
    }
}

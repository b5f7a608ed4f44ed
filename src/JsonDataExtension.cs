/*
 * Adds lookup helpers to LitJson's JsonData. Each TryGetValue returns false when the key is absent
 * and fills its out value otherwise: as raw JsonData, as a string, or converted to a field's type
 * through reflection. The reflection overload uses the private ToArray helper for JSON arrays.
 * ContainsKey reuses the raw overload.
 */
using LitJson;
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;


public static class JsonDataExtension
{
    public static bool TryGetValue(this JsonData _oData, string _strKey, out JsonData _oOutData)
    {
        _oOutData = null;

        // Presence is checked through Keys, so only the key's existence matters, not the type of
        // its value.
        if( _oData.Keys.Contains(_strKey) )
        {

            _oOutData = _oData[ _strKey ];
            return true;
        }

        return false;
    }


    public static bool TryGetValue(this JsonData _oData, string _strKey, out string _strData )
    {
        _strData = null;

        if (_oData.Keys.Contains(_strKey))
        {
            // Any value kind is turned into text through JsonData.ToString, including numbers and
            // booleans.
            _strData = _oData[ _strKey ].ToString();
            return true;
        }

        return false;
    }

    public static bool TryGetValue(this JsonData _oData, string _strKey, FieldInfo info, out object _outData)
    {
        _outData = null;

        if (_oData.Keys.Contains(_strKey))
        {
            try
            {
                // Scalars are converted from their string form. For example, "42" becomes 42 for
                // an int field through Convert.ChangeType.
                if (!_oData[_strKey].IsArray)
                    _outData = Convert.ChangeType(_oData[_strKey].ToString(), info.FieldType);
                else
                {
                    JsonData _oArray = _oData[_strKey];

                    // An empty array gives false, because there is no first element to decide the
                    // element type.
                    if (_oArray.Count <= 0)
                        return false;

                    // The element type is decided from the first element alone and then applied to
                    // every element.
                    if (_oArray[0].IsBoolean)
                    {
                        bool[] _oTemp = _oArray.ToArray<bool>();
                        // Convert.ChangeType passes an array through only when the field already
                        // has that exact array type. Any other type raises InvalidCastException,
                        // which the catch below turns into false.
                        _outData = Convert.ChangeType(_oTemp, info.FieldType);
                    }
                    else if (_oArray[0].IsDouble)
                    {
                        double[] _oTemp = _oArray.ToArray<double>();
                        _outData = Convert.ChangeType(_oTemp, info.FieldType);
                    }
                    else if (_oArray[0].IsInt)
                    {
                        int[] _oTemp = _oArray.ToArray<int>();
                        _outData = Convert.ChangeType(_oTemp, info.FieldType);
                    }
                    else if (_oArray[0].IsLong)
                    {
                        long[] _oTemp = _oArray.ToArray<long>();
                        _outData = Convert.ChangeType(_oTemp, info.FieldType);
                    }
                    else if (_oArray[0].IsString)
                    {
                        string[] _oTemp = _oArray.ToArray<string>();
                        _outData = Convert.ChangeType(_oTemp, info.FieldType);
                    }
                    
                    return true;
                }
            }
            catch (System.InvalidCastException)
            {
                Debug.LogError("JsonUtil.cs: TryGetValue() -> 잘못된 캐스팅.");
                return false;
            }
            catch (System.NullReferenceException)
            {
                Debug.LogWarning(string.Format("JsonUtil.cs: TryGetValue() -> Dictionary Value is Null. Key is: {0}", _strKey));
            }
            return true;
        }
        return false;
    }

    static T[] ToArray<T>(this JsonData _oData)
    {
        T[] _oReturn = new T[_oData.Count];

        for (int i = 0; i < _oData.Count; ++i)
            _oReturn[i] = (T)Convert.ChangeType(_oData[i].ToString(), typeof(T));

        return _oReturn;
    }

    public static bool ContainsKey(this JsonData _oData, string key)
    {
        JsonData _oRetrun = null;
        // Uses the raw-JsonData overload and discards the value found.
        return TryGetValue(_oData, key, out _oRetrun);

    }
}

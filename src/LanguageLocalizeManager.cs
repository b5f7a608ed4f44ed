/*
 * Keeps one lazily created, shared translator that maps original text to localized text.
 * SetLanguage normalizes the language code, then either loads the Korean table from a JSON text
 * resource through LoadDesc or clears it for English. It then broadcasts a language-change event.
 * Translate looks each string up in that table and falls back to the input.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageLocalizeManager
{
    static LanguageLocalizeManager instance = null;

    Dictionary<string, LanguageLocalDesc> LangDict = null;
    /// <summary>
    /// Starts as EN with no table loaded, so every string passes through untranslated until KO is
    /// set.
    /// </summary>
    string prevSetting = "EN";

    public LanguageLocalizeManager()
    {
    }

    public static LanguageLocalizeManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new LanguageLocalizeManager();
            }

            return instance;
        }
    }

    public void SetLanguage(string lang)
    {
        // 일단은 korean, english 만 지원
        if(lang != "KO")
        {
            // Any other code, including null, is treated as EN.
            lang = "EN";
        }

        // 이전값과 같다
        if(lang == prevSetting)
        {
            // Returning here means a repeated setting causes no reload and no change event.
            return;
        }

        if(lang == "KO")
        {
            LoadDesc<LanguageLocalDesc>("lang_ko", out LangDict);
            prevSetting = lang;
        }
        else
        {
            LangDict = null;
            prevSetting = lang;
        }

        // Sent only after the table and prevSetting are updated, so listeners that call Translate
        // already see the new language.
        MessageRoutingManager.gs_oInstance.DispatchEvent(MessageIDDefine.Type.LangChange.ToString(), null);
    }

    /// <summary>
    /// 원문 텍스트를 현재 설정된 언어로 번역해서 반환한다
    /// </summary>
    public string Translate(string original)
    {
        if(LangDict == null)
        {
            return original;
        }

        LanguageLocalDesc desc = null;
        if(LangDict.TryGetValue(original, out desc))
        {
            return desc.Desc;
        }

        return original;
    }

    void LoadDesc<T>(string resourceFileName, out Dictionary<string, T> result) where T : DescBase
    {
        result = new Dictionary<string, T>();

        var textAsset = Resources.Load<TextAsset>(resourceFileName);

        JsonSerializerSettings jsonSetting = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        try
        {
            var loadList = JsonConvert.DeserializeObject<List<T>>(textAsset.text, jsonSetting);

            foreach (T desc in loadList)
            {
                // A duplicate ID or a missing resource throws and is caught below, which leaves
                // only the entries added before the failure.
                result.Add(desc.ID, desc);
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("{0}", e.ToString());
        }
    }
}

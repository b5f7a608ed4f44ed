/*
 * Localizes a UI Text element. At Start it saves the text's initial content as the source string
 * and translates it right away. It then translates again whenever a LangChange message arrives,
 * and unsubscribes when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangLocalizeSetter : MonoBehaviour
{
    private Text text;
    private string original;

    private void Start()
    {
        text = GetComponent<Text>();
        original = text.text;
        MessageRoutingManager.gs_oInstance.AddEventListener(MessageIDDefine.Type.LangChange.ToString(), OnUpdateInfo);
        OnUpdateInfo(null);
    }

    private void OnDestroy()
    {
        MessageRoutingManager.gs_oInstance.RemoveEventListener(MessageIDDefine.Type.LangChange.ToString(), OnUpdateInfo);
    }

    void OnUpdateInfo(MessageRoutingManager.MessageArg arg)
    {
        // Translation always starts from the saved original, never from the text currently shown,
        // so repeated language changes do not stack.
        text.text = LanguageLocalizeManager.Instance.Translate(original);
    }
}

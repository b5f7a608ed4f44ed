/*
 * Keeps a UI Text showing the current star count. It fills the count on enable, and while the
 * object is enabled, it refreshes the count whenever a ChangeStar message arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartextUpdater : MonoBehaviour {
    public Text text;
    
    void OnEnable ()
    {
        text.text = SingletonBehaviour<TotalManager>.Instance.GetStarCnt().ToString();

        MessageRoutingManager.gs_oInstance.AddEventListener(MessageIDDefine.Type.ChangeStar.ToString(), OnChangeStar);
    }
    
    /// <summary>
    /// Unsubscribing here pairs with the subscription in OnEnable, so the listener is never
    /// registered twice.
    /// </summary>
    private void OnDisable()
    {
        MessageRoutingManager.gs_oInstance.RemoveEventListener(MessageIDDefine.Type.ChangeStar.ToString(), OnChangeStar);
    }

    private void OnChangeStar(MessageRoutingManager.MessageArg arg)
    {
        text.text = SingletonBehaviour<TotalManager>.Instance.GetStarCnt().ToString();
    }
}

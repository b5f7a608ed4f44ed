/*
 * Hooks this object's Button so that a click plays the click sound and opens the popup returned by
 * GetSixPopup.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoSixShopButton : MonoBehaviour {

    private void Start()
    {
        Button btn= GetComponent<Button>();
        btn.onClick.AddListener(()=>{
        	SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
        	SingletonBehaviour<TotalManager>.Instance.GetSixPopup().Open();
    	});
    }
}

/*
 * A plain dialog that is shown by activating it and hidden by its close button or by the back
 * action, which also plays a click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusPopupDialog : ViewBase
{
    public Button close;


    void Start()
    {
        // The listener is added once in Start, so it is not doubled on reopening.
        close.onClick.AddListener(()=>
        {
            Close();
        });
    }

    public override void OnBackProgress()
    {
        SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click", false);

        Close();
    }

    public DailyBonusPopupDialog Open()
    {
        gameObject.SetActive(true);
        return this;
    }

    public DailyBonusPopupDialog Close()
    {
        gameObject.SetActive(false);
        return this;
    }
}

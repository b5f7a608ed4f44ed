/*
 * A popup that opens and closes by toggling its own object; back closes it, and HideRemoveAD hides
 * only its remove-ad button.
 */
using UnityEngine;

public class ShopPopup : ViewBase
{
    public GameObject removeADBtn;

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public override void OnBackProgress()
    {
        Close();
    }

    public void HideRemoveAD()
    {
        removeADBtn.SetActive(false);
    }
}

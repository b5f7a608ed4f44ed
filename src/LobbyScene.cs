using UnityEngine;

public class LobbyScene : MonoBehaviour
{
    public static Color[] StartColor = new Color[2] { GameManager.Parse("2B2F77"), GameManager.Parse("141852") };

    public DailyBonusPopupDialog dailyBonusPopup;

    private void Start()
    {
        // The bonus is shown once, on the first visit to the lobby after a new bonus day began.
        if (SingletonBehaviour<TotalManager>.Instance.IsNewBonusDay)
        {
            SingletonBehaviour<TotalManager>.Instance.IsNewBonusDay = false;
            this.dailyBonusPopup.Open();
        }
    }

    private void Update()
    {
        // Back closes the open popup.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            var view = FindObjectOfType<ViewBase>();
            if (view != null)
            {
                view.OnBackProgress();
            }
        }
    }
}

/// <summary>
/// A popup shown by activating its object; back deactivates it.
/// </summary>
public class SixPopup : ViewBase
{
    public void Open()
    {
        gameObject.SetActive(true);
    }

    public override void OnBackProgress()
    {
        gameObject.SetActive(false);
    }
}

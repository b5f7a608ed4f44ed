/*
 * Fills one day's slot in the daily bonus list. Past days and the current day show a checkmark,
 * and the current day's slot also grants rewardJewelCnt stars each time its Start runs. E.g. day 3
 * with reward 5 shows "x5" and "3 Day".
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyItem : MonoBehaviour
{
    public int day;
    public int rewardJewelCnt;
    public Image checkImage;
    public Text descText;
    public Text NameText;

    private void Start()
    {
        if (SingletonBehaviour<TotalManager>.Instance.GetDailyBonusDay() > day)
        {
            checkImage.gameObject.SetActive(true);
        }
        else if (SingletonBehaviour<TotalManager>.Instance.GetDailyBonusDay() == day)
        {
            checkImage.gameObject.SetActive(true);
            SingletonBehaviour<TotalManager>.Instance.AddStar(rewardJewelCnt);
        }
        else
        {
            checkImage.gameObject.SetActive(false);
        }

        descText.text = string.Format("x{0}", rewardJewelCnt);
        NameText.text = string.Format("{0} Day", day);
    }
}

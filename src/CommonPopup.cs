/*
 * A reusable popup built by chaining calls: Open shows it and hides every part, then SetTitle,
 * SetMainContent, SetOKBtn and SetCancelBtn each reveal their part and return the popup. Because
 * Open and Close both call Reset, setters must follow Open, or their parts stay hidden. Each
 * button plays a click sound, closes the popup, then runs its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CommonPopup : ViewBase
{
    [SerializeField] private Text titleLabel_;
    [SerializeField] private Text	mainContentLabel_;
    [SerializeField] private Button okBtn_;
    [SerializeField] private Button cancelBtn_;
    [SerializeField] private Text okLabel_;
    [SerializeField] private Text cancelLabel_;

    /// <summary>
    /// The cancel callback is kept in a field so the back action can run it as well; the OK
    /// callback lives only in its listener.
    /// </summary>
    private Action onClickedCancel_;

    public void Reset()
    {
        titleLabel_.gameObject.SetActive(false);
        mainContentLabel_.gameObject.SetActive(false);
        okBtn_.gameObject.SetActive(false);
        cancelBtn_.gameObject.SetActive(false);
    }

    public override void OnBackProgress()
    {
        // The back action works only while a cancel button is shown, and then behaves like
        // pressing cancel.
        if (cancelBtn_.gameObject.activeInHierarchy)
        {
            Close();

            // 取消ボタンが押されたときに呼ばれるコールバックを呼ぶ
            if (onClickedCancel_ != null) onClickedCancel_();
        }
    }

    public CommonPopup Open()
    {
        gameObject.SetActive(true);
        Reset();

        return this;
    }

    public CommonPopup Close()
    {
        gameObject.SetActive(false);
        Reset();

        return this;
    }

    public CommonPopup SetTitle(string _title)
    {
        titleLabel_.gameObject.SetActive(true);

        titleLabel_.text = _title;

        return this;
    }

    public CommonPopup SetMainContent(string _content)
    {
        mainContentLabel_.gameObject.SetActive(true);

        mainContentLabel_.text = _content;

        return this;
    }

    public CommonPopup SetOKBtn(string _okLabel, Action _onClickedOK=null)
    {
        okBtn_.gameObject.SetActive(true);

        okLabel_.text = _okLabel;

        // Old listeners are removed first, so reopening the popup does not stack handlers.
        okBtn_.onClick.RemoveAllListeners();
        okBtn_.onClick.AddListener(()=>
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click", false);

            this.Close();

            // OKボタンが押されたときに呼ばれるコールバックを呼ぶ
            if (_onClickedOK != null) _onClickedOK();
        });

        ResetPositionBtn();
        return this;
    }

    public CommonPopup SetCancelBtn(string _cancelLabel, Action _onClickedCancel=null)
    {
        cancelBtn_.gameObject.SetActive(true);

        cancelLabel_.text = _cancelLabel;

        onClickedCancel_ = _onClickedCancel;

        cancelBtn_.onClick.RemoveAllListeners();
        cancelBtn_.onClick.AddListener(()=>
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click", false);


            this.Close();

            // 取消ボタンが押されたときに呼ばれるコールバックを呼ぶ
            if (onClickedCancel_ != null) onClickedCancel_();
        });

        ResetPositionBtn();
        return this;
    }

    private void ResetPositionBtn()
    {
        // The check reads activeInHierarchy, so the popup must already be active; with both
        // buttons shown they sit side by side at x ±79, otherwise centred at x 0. Setting the
        // second button moves both buttons.
        if (okBtn_.gameObject.activeInHierarchy && cancelBtn_.gameObject.activeInHierarchy)
        {
            okBtn_.transform.localPosition = new Vector3(79,-139,0);
            cancelBtn_.transform.localPosition = new Vector3(-79,-139,0);
        }
        else
        {
            okBtn_.transform.localPosition = new Vector3(0,-139,0);
            cancelBtn_.transform.localPosition = new Vector3(0,-139,0);
        }
    }
}

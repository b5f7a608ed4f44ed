/*
 * Drives the end-of-game popup through three panels: Retry, Restart and Share. Only one panel is
 * meant to show at a time, and the private state records which one it is. Init opens either the
 * Retry panel or the Restart panel. The button handlers and OnBackProgress then move between
 * panels or leave the screen, so state and panel visibility must be changed together. A retry can
 * be paid for with stars or earned by a rewarded video; going to the lobby or restarting can also
 * show an interstitial ad.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameResultPopup : MonoBehaviour
{
	private enum State {Retry, Restart, Share}

	public GameObject Retry;
	public GameObject Restart;
	public GameObject Share;

	public Button tapSkipBtn;
	public Button StarRetryBtn;
	public Button ADRetryBtn;

	public Button RestartBtn;

	public Button MainMenuBtn;

	public Button ShareBtn;
	public Button PrevBtn;
	public Button ShareBtn2;

	public ShareScreenShot shareScreenShot;
	
	public Text ScoreText; //공유할때 출력할 점수

	private State state;

	public void Init(bool useSkip) 
	{
		// Exactly one of Retry or Restart becomes visible, and the Share panel always starts
		// hidden.
		Retry.SetActive(useSkip);
		Restart.SetActive(!useSkip);
		Share.SetActive(false);
		if(useSkip){
			state = State.Retry;
		}else{
			state = State.Restart;
		}
	}

	/// <summary>
	/// Each back press moves one step back. Retry goes on to Restart, Restart leaves for the lobby,
	/// and Share returns to Restart.
	/// </summary>
	public void OnBackProgress() 
	{
		switch(state){
			case State.Retry:
				NextRestartMenu();
				break;
			case State.Restart:
				SingletonBehaviour<GameManager>.Instance.GoToLobby();
				break;
			case State.Share:
				PrevRestartMenu();
				break;
		}
	}

	private void Start()
	{
		tapSkipBtn.onClick.AddListener( delegate{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
			NextRestartMenu();
		});
		StarRetryBtn.onClick.AddListener( delegate{
			// The retry happens only when UseStar(200) returns true; otherwise the shop popup
			// opens instead.
			if(SingletonBehaviour<GameManager>.Instance.UseStar(200)){
				SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
				SingletonBehaviour<GameManager>.Instance.Retry();
			}
			else{
				SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
				SingletonBehaviour<GameManager>.Instance.ShopPopup.Open();
			}
		});
		ADRetryBtn.onClick.AddListener( delegate{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
			
			// The video is shown only when the ad system is initialized and the rewarded placement
			// is ready. Otherwise a localized notice opens and no retry takes place.
			if(!Advertisement.isInitialized || !Advertisement.IsReady("rewardedVideo")) {
				SingletonBehaviour<TotalManager>.Instance.GetCommonPopup().Open().
				SetTitle(LanuageUtility.Localize("Notice")).SetOKBtn(LanuageUtility.Localize("OK"), null).
				SetMainContent(LanuageUtility.Localize("AD Not Available Now."));
			}
			else{
				SingletonBehaviour<admobdemo>.Instance.ResetTime();
				// The retry is not granted here; it depends on the result later passed to
				// HandleRetryBonusResult.
				Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = HandleRetryBonusResult});
			}
		});

		RestartBtn.onClick.AddListener( delegate{ 
			SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
			SingletonBehaviour<TotalManager>.Instance.IsGameRestart = true; 
			SceneManager.LoadSceneAsync("main");
			// The interstitial shows when the play count is a multiple of 3. For example, counts 3
			// and 6 show it, count 4 does not, and a count of 0 also qualifies.
			if(SingletonBehaviour<TotalManager>.Instance.GetPlayCnt() % 3 == 0){
				SingletonBehaviour<admobdemo>.Instance.ShowIntersitial();
			}
		});
		MainMenuBtn.onClick.AddListener( delegate{ 
			SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
			SingletonBehaviour<GameManager>.Instance.GoToLobby();
			if(SingletonBehaviour<TotalManager>.Instance.GetPlayCnt() % 3 == 0){
				SingletonBehaviour<admobdemo>.Instance.ShowIntersitial();
			}
		});
		ShareBtn.onClick.AddListener( delegate{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
			state = State.Share;
			Restart.SetActive(false);
			Share.SetActive(true);

			// Copies the in-game score text so the share panel displays the current score.
			ScoreText.text = SingletonBehaviour<GameManager>.Instance.ScoreText.text;
		});
		PrevBtn.onClick.AddListener( delegate{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
			PrevRestartMenu();
		});

		ShareBtn2.onClick.AddListener( delegate {
             SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click");
             shareScreenShot.ButtonShare();

         });
	}

	private void NextRestartMenu()
	{
		state = State.Restart;
		// Init(false) shows Restart and hides both the Retry and Share panels.
		Init(false);
	}

	private void PrevRestartMenu()
	{
		state = State.Restart;
		Restart.SetActive(true);
		Share.SetActive(false);
	}

	/// <summary>
	/// Only a finished video grants the retry; skipped or failed results are just logged.
	/// </summary>
	private void HandleRetryBonusResult(ShowResult result){
		switch (result)
		{
			case ShowResult.Finished:
			Debug.Log ("Video completed. User rewarded ");
			SingletonBehaviour<GameManager>.Instance.Retry();
			break;
			case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
			case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		}
	}
}

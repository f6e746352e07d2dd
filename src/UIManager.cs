/*
 * Drives the menu-side UI: the loading bar at start-up, the sound toggle saved in PlayerPrefs and
 * passed to SoundMgr, and the level-complete panel with the next pack's preview and progress
 * markers. Its next-level button hands control back to GameMgr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrainMaster
{
	public class UIManager : MonoBehaviour
	{
		private static UIManager _instance;
		public static UIManager Instance { get { return _instance; } }
		[SerializeField] GameObject _objComplete;
		[SerializeField] Image _imgPreview;
		[SerializeField] List<GameObject> _progress;
		[SerializeField] Image _imgSound;
		[SerializeField] Sprite _sprSoundOn, _sprSoundOff;	
		[SerializeField] SoundMgr _soundCtrl;
		bool _soundOn;
		void Start()
		{
			_instance = this;
			// A stored 0 means on, so the first launch starts with sound; OnClickSound writes 1
			// for off.
			_soundOn = PlayerPrefs.GetInt("sound-game", 0) == 0;
			_imgSound.sprite = _soundOn ? _sprSoundOn : _sprSoundOff;

			_soundCtrl.OnOffSound(_soundOn);

			StartCoroutine(IELoading());
		}

		void Update()
		{
			
		}

		public void ShowEndGame(Sprite prev)
		{
			_objComplete.SetActive(true);
			_imgPreview.sprite = prev;
			StartCoroutine(IEProgress());
		}

		IEnumerator IEProgress()
		{
			for (int i = 0; i < _progress.Count; i++)
			{
				_progress[i].SetActive(false);
			}
			// The pack is read after GameMgr saved the advanced value. Finishing pack 2 stores 3,
			// so markers 0 to 2 light up, 0.1 seconds apart.
			var lv = PlayerPrefs.GetInt(StringDefine.ID_PACK);
			for (int i = 0; i < _progress.Count; i++)
			{
				if(i < lv)
				{
					_progress[i].SetActive(true);
					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		[SerializeField] GameObject _objLoading;
		[SerializeField] Image _imgProgress;
		IEnumerator IELoading()
		{
			_objLoading.SetActive(true);
			var timeCount = 0f;
			while (timeCount < 1.5f)
			{
				timeCount += Time.deltaTime;
				// Dividing by 1.3 makes the bar read full at 1.3 seconds, while the loop runs to
				// 1.5 seconds and the panel stays another 0.5.
				_imgProgress.fillAmount = timeCount/1.3f;
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);
			_objLoading.SetActive(false);
		}

		public void OnClickNextLevel()
		{
			SoundMgr.Instance?.PlaySound(SoundType.UI_CLICK);

			// GameMgr already advanced the pack in NextQuestion, so this call only builds the new
			// level.
			GameMgr.Instance.NextLevel();
			_objComplete.SetActive(false);
		}
		public void OnClickSound()
		{
			_soundOn = !_soundOn;
			PlayerPrefs.SetInt("sound-game", _soundOn ? 0 : 1);
			_imgSound.sprite = _soundOn ? _sprSoundOn : _sprSoundOff;

			_soundCtrl.OnOffSound(_soundOn);
		}
		public void OnClickRateUs()
		{
		}
	}

	
}

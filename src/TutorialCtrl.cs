/*
 * Guides the player through three taps in order. Each step moves the two masks and the hand
 * animation onto the next button. Button 1 leads to Step2, button 2 leads to Step3 only after the
 * left container is zoomed past 1.7, and button 3 ends the tutorial. Step2, Step3 and the end each
 * post the skip event, so the level answers its current target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Observer;


namespace BrainMaster
{
	public class TutorialCtrl : MonoBehaviour
	{
		[SerializeField] Transform _maskLeft;
		[SerializeField] Transform _maskRight;
		[SerializeField] Animator _animHand;
		[SerializeField] Button _btnAnswer1, _btnAnswer2, _btnAnswer3;
		
		[SerializeField] Transform _containerLeft;
		[SerializeField] RectTransform _containerRight;
		void Start()
		{
			Step1();
			_btnAnswer1?.onClick.AddListener(Step2);
			_btnAnswer2?.onClick.AddListener(Step3);
			_btnAnswer3?.onClick.AddListener(DoneTutorial);
		}

		void Step1()
		{
			_maskLeft.gameObject.SetActive(true);
			_maskRight.gameObject.SetActive(true);
			_animHand.gameObject.SetActive(true);

			_maskLeft.transform.localPosition = Vector3.right * 350;
			_maskRight.transform.position = _btnAnswer1.transform.position;
			// The hand is parented to the mask over the active button and then centered on it.
			_animHand.transform.SetParent(_maskRight);
			_animHand.transform.localPosition = Vector3.zero;

			_animHand.Play("handtap");
			_btnAnswer1.enabled = true;
		}

		void Step2()
		{
			SoundMgr.Instance?.PlaySound(SoundType.RIGHT);

			_maskRight.transform.localPosition = Vector3.left * 500;
			_maskLeft.transform.position = _btnAnswer2.transform.position;
			_animHand.transform.SetParent(_maskLeft);
			_animHand.transform.localPosition = Vector3.zero;
			_animHand.transform.localScale = Vector3.one;

			_animHand.Play("handzoom");

			StartCoroutine(IEStep2());
			this.PostEvent(EventID.OnSkipQuestion);

			_btnAnswer1.enabled = false;
			_btnAnswer2.enabled = true;
			// Button 2 is enabled, but Step3 ignores clicks until IEStep2 sees the zoom.
			_canTapBtn2 = false;
		}

		bool _canTapBtn2 ;
		void Step3()
		{
			if(!_canTapBtn2)
			{
				return;
			}
			SoundMgr.Instance?.PlaySound(SoundType.RIGHT);
			_maskLeft.transform.localPosition = Vector3.right * 350;
			_maskRight.transform.position = _btnAnswer3.transform.position;
			_animHand.transform.SetParent(_maskRight);
			_animHand.transform.localScale = Vector3.one;
			// The hand starts 300 units to the right for the drag hint, and IEStep3 centers it
			// again once the pan is done.
			_animHand.transform.localPosition = Vector3.right * 300;

			_animHand.Play("handDrag");

			StartCoroutine(IEStep3());
			this.PostEvent(EventID.OnSkipQuestion);

			_btnAnswer2.enabled = false;
			_btnAnswer3.enabled = true;
		}

		void DoneTutorial()
		{
			SoundMgr.Instance?.PlaySound(SoundType.RIGHT);
			_maskLeft.gameObject.SetActive(false);
			_maskRight.gameObject.SetActive(false);
			_btnAnswer3.enabled = false;
			this.PostEvent(EventID.OnSkipQuestion);
		}

		IEnumerator IEStep2()
		{
			// Polls every frame until the pinch has scaled the left container beyond 1.7.
			while (_containerLeft.localScale.x < 1.7f)
			{
				yield return null;
			}
			_btnAnswer2.enabled = true;
			_animHand.Play("handtap");
			_canTapBtn2 = true;
		}
		
		IEnumerator IEStep3()
		{
			// Waits until the right container is dragged past x 100, then switches the hand to the
			// tap hint.
			while (_containerRight.anchoredPosition.x < 100f)
			{
				yield return null;
			}
			_animHand.transform.localPosition = Vector3.zero;
			_animHand.Play("handtap");
		}
		void Update()
		{

		}
	}
}

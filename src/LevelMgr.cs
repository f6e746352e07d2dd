/*
 * Sits with the level's answer pickers and keeps the current question index, which starts at 0
 * just as GameMgr's does. It wires every picker to NextQuestion and arms the pickers whose
 * QuestionID matches. On the skip event it answers the current target as if the player had tapped
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Observer;
using System;

namespace BrainMaster
{
	public class LevelMgr : MonoBehaviour
	{
		[SerializeField] List<AnswerPicker> _allAnswer;
		
		int _currentID;
		Action<Component, object> _skipListener;
		private void OnEnable()
		{
			// The lambda is stored so that OnDestroy removes the same delegate instance that was
			// registered.
			_skipListener = (sender, param) => OnSkipQuestion();
			this.RegisterListener(EventID.OnSkipQuestion, _skipListener);
		}
		private void OnDestroy()
		{
			this.RemoveListener(EventID.OnSkipQuestion, _skipListener);
		}
		void Start()
		{
			for (int i = 0; i < _allAnswer.Count; i++)
			{
				_allAnswer[i].SetAction(NextQuestion);
			}
			SetQuestion();
		}

		void NextQuestion()
		{
			// The next target is armed at once, but GameMgr switches the text only after 0.7
			// seconds, so the right animation plays first.
			_currentID++;
			SetQuestion();

			GameMgr.Instance.AnimRight();

			StartCoroutine(IEDelayNextQuestion());
		}

		IEnumerator IEDelayNextQuestion()
		{
			yield return new WaitForSeconds(0.7f);
			GameMgr.Instance.NextQuestion();
		}

		void SetQuestion()
		{
			for (int i = 0; i < _allAnswer.Count; i++)
			{
				if(_allAnswer[i].QuestionID ==  _currentID)
				{
					_allAnswer[i].SetQuestion();
				}
			}
		}

		void OnSkipQuestion()
		{
			for (int i = 0; i < _allAnswer.Count; i++)
			{
				if(_allAnswer[i].QuestionID ==  _currentID)
				{
					_allAnswer[i].UserPicker();
					// Only the first matching picker is picked, and its UserPicker then runs
					// NextQuestion just as a tap would.
					return;
				}
			}
		}
	}
}

/*
 * Holds the tap targets inside a level and the question records behind them. LevelMgr arms a
 * picker with SetQuestion and gives it its advance callback through SetAction. When FingerCtrl
 * resolves a tap onto an armed picker, UserPicker disarms it, runs the callback and shows pooled
 * tick and particle effects, returning the particle to PoolMgr after a second. DataConfig looks up
 * the per-pack and per-question records defined here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace BrainMaster
{
	public class AnswerPicker : MonoBehaviour
	{
		public int QuestionID;
		private bool _isQuestion;
		public bool IsQuestion { get { return _isQuestion; } }
		public void SetQuestion()
		{
			_isQuestion = true;
		}
		private UnityAction _actionNextQuestion;
		public void SetAction(UnityAction nextQuestion)
		{
			_actionNextQuestion = nextQuestion;
		}
		public void UserPicker()
		{
			// The flag is cleared before the callback runs, so a second tap on this picker is
			// treated as a wrong tap.
			_isQuestion = false;

			_actionNextQuestion?.Invoke();

			var tick = PoolMgr.Instance.GetObject(ObjectType.TICK_RIGHT);
			tick.SetActive(true);
			// The tick is parented to the picker so it follows the picture as it is panned or
			// zoomed.
			tick.transform.SetParent(transform);
			tick.transform.localPosition = Vector3.zero;

			var fx = PoolMgr.Instance.GetObject(ObjectType.PARTICLE_RIGHT);
			fx.SetActive(true);
			fx.transform.position = new Vector3(transform.position.x, transform.position.y, -5);
			fx.transform.localScale = Vector3.one * 100;
			fx.GetComponent<ParticleSystem>().Play();

			StartCoroutine(IETakeFX(fx));
		}
		IEnumerator IETakeFX(GameObject fx)
		{
			yield return new WaitForSeconds(1);
			PoolMgr.Instance.TakePools(fx);
		}
	}


	[System.Serializable] public class QuestionData
	{
		public string Title;
		public int IDQuestion;
		public Sprite Preview;
		public List<Question> AllQuestions;
	}

	[System.Serializable] public class Question
	{
		public string QuesEN;
		public string QuesVN;
		public int IDQuestion;
		public Sprite ObjFind;
	}
}

public enum EventID
{
	None,
	OnSkipQuestion,
}

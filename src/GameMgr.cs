/*
 * Runs the flow of levels and questions. Each level instantiates a prefab from Resources and reads
 * the pack of the same index from DataConfig. It fills the level label, title, question text,
 * image and step dots, then asks PoolMgr for more right ticks. LevelMgr calls NextQuestion after
 * each right answer. The last answer advances and saves the pack, wrapping after 12, and opens
 * UIManager's end panel, whose button calls NextLevel. A wrong tap plays an animation and blocks
 * taps for a second through CanTick, and every fourth one offers a video that posts the skip
 * event.
 */
using System.Collections.Generic;
using UnityEngine;
using Observer;
using UnityEngine.UI;

namespace BrainMaster
{
	public class GameMgr : MonoBehaviour
	{
		private static GameMgr _instance;
		public static GameMgr Instance { get { return _instance; } }
		[SerializeField] DataConfig _config;
		[SerializeField] UnityEngine.UI.Text _txtLevel, _txtTitle, _txtQuestion;
		[SerializeField] UnityEngine.UI.Image _imgQuestion;
		[SerializeField] List<UnityEngine.UI.Image> _listStep;
		[SerializeField] Animator _animQuestion;
		[SerializeField] Transform _parent;

		int _idPack;
		int _idQuestion;
		float _timeTick;
		GameObject _objQuestion;
		private void Awake()
		{
			_instance = this;
			// Question progress is reset on every load while the saved pack is kept, so an
			// unfinished level restarts from its first question.
			PlayerPrefs.SetInt(StringDefine.ID_QUESTION, 0);
			_idPack = PlayerPrefs.GetInt(StringDefine.ID_PACK, 0);
			_idQuestion = PlayerPrefs.GetInt(StringDefine.ID_QUESTION, 0);
		}

		void Start()
		{
			InitLevel();
		}
		public void NextLevel()
		{
			// Relies on NextQuestion having already advanced _idPack and reset _idQuestion to 0.
			InitLevel();
			DXAdTool.Instance?.ShowInsertAD(0.3f);
		}
		void InitLevel()
		{
			if(_objQuestion)
			{
				Destroy(_objQuestion);
			}
			// Prefab names are one-based, so pack 0 loads Level1.
			_objQuestion = Instantiate(Resources.Load<GameObject>($"Level{_idPack + 1}"), _parent);
			_objQuestion.transform.localScale = Vector3.one;
			_objQuestion.transform.localPosition = Vector3.zero;

			var data = _config.GetPack(_idPack);
			if(data != null)
			{
				_txtLevel.text = $"第 {data.IDQuestion + 1} 关";
				_txtTitle.text = data.Title.ToUpper();
				for (int i = 0; i < _listStep.Count; i++)
				{
					_listStep[i].color=  Color.white;
					// Only as many dots are shown as the pack has questions.
					_listStep[i].gameObject.SetActive(i < data.AllQuestions.Count);
				}
				SetQuestion();
				PoolMgr.Instance?.SpawnRight();

				
			}
			// The wrong-tap count restarts with each level, so the fourth-miss offer counts from
			// the start of the level.
			wrongTimes = 0;
		}

		void SetQuestion()
		{
			var question = _config.GetQuestion(_idPack, _idQuestion);
			_txtQuestion.text = question.QuesEN;
			// The current question's dot turns orange, and NextQuestion turns it green once it is
			// answered.
			_listStep[_idQuestion].color=  new Color(1, 0.5f, 0);
			if(question.ObjFind != null)
			{
				_imgQuestion.transform.parent.gameObject.SetActive(true);
				_imgQuestion.sprite = question.ObjFind;
				_imgQuestion.SetNativeSize();
			}
			else
			{
				_imgQuestion.transform.parent.gameObject.SetActive(false);
			}
			_animQuestion.SetTrigger("next");
		}

		public void NextQuestion()
		{
			_listStep[_idQuestion].color = Color.green;
			_idQuestion++;
			PlayerPrefs.SetInt(StringDefine.ID_QUESTION, _idQuestion);

			var data = _config.GetPack(_idPack);
			if(_idQuestion < data.AllQuestions.Count)
			{
				SetQuestion();
			}
			else
			{
				Debug.Log("Level Complete");
				SoundMgr.Instance?.PlaySound(SoundType.COMPLETE);

				PlayerPrefs.SetInt(StringDefine.ID_QUESTION, 0);
				_idQuestion = 0;
				_idPack++;
				
				Debug.Log("_idPack ===> " + _idPack);
				// After pack 11 the index reaches 12 and wraps to 0.
				if(_idPack == 12)
				{
					_idPack = 0;
				}
				PlayerPrefs.SetInt(StringDefine.ID_PACK, _idPack);
				var newData = _config.GetPack(_idPack);
				// The end panel shows the preview of the next pack, because _idPack has already
				// advanced.
				UIManager.Instance?.ShowEndGame(newData.Preview);
			}
		}

		public void AnimTickWrong()
		{
			_animQuestion.SetTrigger("wrong");
			// CanTick reads this timestamp to block taps for one second.
			_timeTick = Time.timeSinceLevelLoad;
		}

		int wrongTimes;
		public void OnAnimWrongCompp()
		{
			wrongTimes++;
			
			// Wrong taps 4, 8 and so on open the dialog; its first callback posts the skip event
			// that LevelMgr answers by picking the current target.
			if(wrongTimes%4 == 0)
			{
				DXAdTool.Instance?.ShowVideoDia("找不到线索？\n放大看看，或者看视频也可查找到线索。", ()=> {
					this.PostEvent(EventID.OnSkipQuestion);
				}, ()=>{}, "看视频", "关闭", "温馨提示");
			}
			Debug.Log("本关失败次数 ==> " + wrongTimes);
				
		}
		public void AnimRight()
		{
			_animQuestion.SetTrigger("right");
		}
		public bool CanTick()
		{
			return Time.timeSinceLevelLoad - _timeTick > 1;
		}
		public void UserSkip()
		{
			DXAdTool.Instance?.ShowVideo(()=>{
				this.PostEvent(EventID.OnSkipQuestion);
			}, null);
			
		}
	}

	
}

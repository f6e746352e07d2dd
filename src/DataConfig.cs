/*
 * An editor-created asset holding every question pack. GetPack returns the first pack whose
 * IDQuestion matches, GetQuestion searches inside that pack, and List.Find gives null when nothing
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrainMaster
{
	[CreateAssetMenu(fileName = "Data", menuName = "ConfigData/CreatData")]
	public class DataConfig : ScriptableObject
	{
		public List<QuestionData> ListQuestions;


		public QuestionData GetPack(int id)
		{
			return ListQuestions.Find(x=>x.IDQuestion == id);
		}

		public Question GetQuestion(int idPack, int idQuestion)
		{
			return GetPack(idPack).AllQuestions.Find(x=>x.IDQuestion == idQuestion);
		}
	}
}

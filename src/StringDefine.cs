/*
 * Holds the PlayerPrefs keys for saved pack and question progress, which GameMgr and UIManager
 * read.
 */
using UnityEngine;

namespace BrainMaster
{
	public class StringDefine
	{
		public static string ID_PACK = "id_pack";
		public static string ID_QUESTION = "id_question";
	}
}

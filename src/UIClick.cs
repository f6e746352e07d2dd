/*
 * Plays the click sound whenever the Button on the same object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrainMaster
{
	public class UIClick : MonoBehaviour
	{
		private void Start()
		{
			GetComponent<Button>()?.onClick.AddListener(OnClick);	
		}

		void OnClick()
		{
			SoundMgr.Instance?.PlaySound(SoundType.UI_CLICK);
		}
	}
}

/*
 * Plays sound effects by type through a single AudioSource, so a new sound replaces the one
 * already playing. Clips come from the inspector list. UIManager's sound toggle decides, through
 * OnOffSound, whether anything plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrainMaster
{
	public enum SoundType
	{
		WRONG,
		RIGHT,
		COMPLETE,
		UI_CLICK,
	}
	[Serializable] public class SoundDefine
	{
		public string SoundName;
		public SoundType Type;
		public AudioClip SoundClip;
	}
	public class SoundMgr : MonoBehaviour
	{
		private static SoundMgr _instance;
		public static SoundMgr Instance { get { return _instance; } }

		[SerializeField] List<SoundDefine> _listSound;
		[SerializeField] AudioSource _source;

		/// <summary>
		/// False until UIManager calls OnOffSound, so sounds played earlier are silent.
		/// </summary>
		bool _soundIsOn;
		private void Start()
		{
			// The instance is set in Start rather than Awake, and callers reach it through
			// Instance?.
			_instance = this;
		}
		public void PlaySound(SoundType type)
		{
			if(!_soundIsOn)
			{
				return;
			}
			_source.clip = GetAudio(type);
			_source.Play();
		}

		AudioClip GetAudio(SoundType type)
		{
			// The first entry with the given type wins.
			return _listSound.Find(x=>x.Type == type).SoundClip;
		}

		public void OnOffSound(bool isOn)
		{
			_soundIsOn = isOn;
		}
	}

	
}

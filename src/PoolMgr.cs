/*
 * Keeps one queue of inactive objects for each ObjectType. Start builds the queues in a coroutine
 * that creates one instance per frame, and a type is registered only once all its instances exist,
 * so GetObject returns null before that. Callers take an object with GetObject, activate and place
 * it, then give it back with TakePools, which chooses the queue from the object's DefineObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrainMaster
{
	[System.Serializable] public class PoolItem
	{
		public string Name;
		public ObjectType Type;
		public GameObject PrfObject;
		public int Quantity;
	}

	public class PoolMgr : MonoBehaviour
	{
		private static PoolMgr _instance;
		public static PoolMgr Instance { get { return _instance; } }

		[SerializeField] List<PoolItem> _listPrefabs;
		
		Dictionary<ObjectType, Queue<GameObject>> _dictionPools;
		private void Awake()
		{
			_instance = this;
			_dictionPools = new Dictionary<ObjectType, Queue<GameObject>>();
		}

		void Start()
		{
			StartCoroutine(InitPools());
		}

		IEnumerator InitPools()
		{
			for (int i = 0; i < _listPrefabs.Count; i++)
			{
				var pool = new Queue<GameObject>();
				for (int j = 0; j < _listPrefabs[i].Quantity; j++)
				{
					var obj = Instantiate(_listPrefabs[i].PrfObject, transform);
					obj.SetActive(false);
					pool.Enqueue(obj);
					yield return new WaitForEndOfFrame();
				}
				// A later entry with the same type is built but never registered; the first one
				// wins.
				if(!_dictionPools.ContainsKey(_listPrefabs[i].Type))
				{
					_dictionPools.Add(_listPrefabs[i].Type, pool);
				}
				yield return new WaitForEndOfFrame();
			}
		}

		public GameObject GetObject(ObjectType type)
		{
			if(!_dictionPools.ContainsKey(type))
			{
				return null;
			}
			var queue = _dictionPools[type];
			// An empty queue also yields null, because nothing is created on demand.
			if(queue.Count > 0)
			{
				return queue.Dequeue();
			}
			return null;
		}

		public void SpawnRight()
		{
			if(_dictionPools == null || !_dictionPools.ContainsKey(ObjectType.TICK_RIGHT))
			{
				return;
			}

			// AnswerPicker does not hand right ticks back, so GameMgr calls this for each level to
			// add 15 more.
			for (int j = 0; j < 15; j++)
			{
				var obj = Instantiate(_listPrefabs[1].PrfObject, transform);
				obj.SetActive(false);
				_dictionPools[ObjectType.TICK_RIGHT].Enqueue(obj);
			}
		}

		public void TakePools(GameObject obj)
		{
			var defineObject = obj.GetComponent<DefineObject>();
			if(defineObject == null)
			{
				return;
			}
			// Expects the type's queue to be registered; the object goes back under the pool and
			// is hidden.
			_dictionPools[defineObject.Type].Enqueue(obj);
			obj.transform.SetParent(transform);
			obj.SetActive(false);
		}
	}
}

/*
 * Lists the pool kinds; DefineObject tags an object so TakePools can find its queue.
 */
using UnityEngine;
namespace BrainMaster
{
	public enum ObjectType
	{
		TICK_WRONG,
		TICK_RIGHT,
		DOT_SUCCESS,
		PARTICLE_RIGHT,
	}
	public class DefineObject : MonoBehaviour
	{
		public ObjectType Type;
	}
}

using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Visual states by name: each direct child is a state, and only the child named after the
	/// current state is active.
	/// </summary>
	public class StateComponent : MonoBehaviour
	{
		public void SetState(string state)
		{
			for(int i = 0; i < transform.childCount; i++)
			{
				GameObject child = transform.GetChild(i).gameObject;
				child.SetActive(child.name == state);
			}
		}
	}

	public static class StateComponentExtension
	{
		public static void SafeState(this StateComponent stateComponent, string state)
		{
			if(stateComponent != null)
			{
				stateComponent.SetState(state);
			}
		}
	}
}

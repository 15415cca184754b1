using UnityEngine;

namespace MelveRel.Views.Tasks
{
	/// <summary>
	/// Holds the free-ride task; it stands at the task's position, where TaskController.UseArrow
	/// aims the arrow.
	/// </summary>
	public class FreeRideTaskController : MonoBehaviour
	{
		private Task currentTask;

		public Task CurrentTask
		{
			get { return currentTask; }
			set
			{
				currentTask = value;
				if (value != null && value.position != null)
				{
					transform.position = value.position.position;
				}
			}
		}
	}
}

/*
 * Base for components that display one Resource; subclasses must bind and unbind it, while Flash
 * and DisplayUnknown are optional.
 */
using UnityEngine;

namespace BeastBreaker.Resources
{
	public abstract class ResourceView : MonoBehaviour
	{
		public abstract void SetResource(Resource resource);
		public abstract void ClearResource();

		public virtual void Flash()
		{
			
		}

		public virtual void DisplayUnknown()
		{
			Debug.LogWarning("DisplayUnknown() is unimplemented.");
		}

	}
}

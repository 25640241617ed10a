/*
 * Describes one change to a Resource: the starting amount, the result after clamping to the
 * resource's bounds, and the change between them.
 */
namespace BeastBreaker.Resources
{
	public class ResourceChangeRecord
	{
		public Resource	resource;
		public int		startAmount;
		public int		resultAmount;
		public int		changeAmount;

		/// <summary>
		/// Both push checks use start plus change, which with the three-argument constructor is the
		/// unclamped request.
		/// </summary>
		public bool		didPushMax => resource.hasMax && startAmount + changeAmount > resource.max;
		public bool		didPushZero => !resource.canGoNegative && startAmount + changeAmount < 0;
		
		public bool		didBecomeZero => resultAmount == 0;
		public bool		didBecomeMax => resource.hasMax && resultAmount == resource.max;

		public ResourceChangeRecord(Resource resource, int startAmount)
		{
			this.resource = resource;
			this.startAmount = startAmount;
			this.resultAmount = startAmount;
		}
		public ResourceChangeRecord(Resource resource, int startAmount, int changeAmount)
		{
			this.resource = resource;
			this.startAmount = startAmount;
			this.changeAmount = changeAmount;
			this.resultAmount = startAmount + changeAmount;

			// Clamps against the resource's limits and flags as they are at this moment.
			ClampResultAmount();
		}

		public void CalculateChangeAmount()
		{
			ClampResultAmount();
			this.changeAmount = resultAmount - startAmount;
		}

		void ClampResultAmount()
		{
			if(resource.hasMax && !resource.canGoPastMax && resultAmount > resource.max)
			{
				resultAmount = resource.max;
			}
			if(!resource.canGoNegative && resultAmount < 0)
			{
				resultAmount = 0;
			}
		}
	}
}

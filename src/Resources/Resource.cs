/*
 * Keeps an integer amount with an optional upper limit, where a negative max means no limit, and
 * reports each change through delegate events. SetAmount, Gain and Lose each build a
 * ResourceChangeRecord, which clamps the requested result to 0 and max according to canGoNegative
 * and canGoPastMax. The record's result is copied into amount before any handler runs, so handlers
 * read the new amount. SetMax stores the new limit first and then adjusts the amount through those
 * same methods as ResourceMaxBehaviour asks, so a limit change can raise amount events before
 * onChangeMax.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Resources
{
	public class Resource
	{
		/// <summary>
		/// Raised only by Gain, when the amount was 0 just before the gain; SetAmount never raises
		/// it.
		/// </summary>
		public Action<ResourceChangeRecord>		onFirstGain;

		public Action<ResourceChangeRecord>		onGain;
		public Action<ResourceChangeRecord>		onLose;

		public Action<ResourceChangeRecord>		onChangeAmount;
		public Action<int, int>					onChangeMax;

		public Action<ResourceChangeRecord>		onBecomeMax;
		public Action<ResourceChangeRecord>		onBecomeZero;

		public Action<ResourceChangeRecord>		onPushedMax;
		public Action<ResourceChangeRecord>		onPushedZero;

		#region BASIC RESOURCE VARS

		public int									startAmount { get; private set; }
		public int									amount { get; private set; }
		public int									max { get; private set; }
		public bool									canGoPastMax { get;  set; }
		public bool									canGoNegative { get; set; }

		public bool									isAtMax => hasMax && amount == max;
		public bool									isEmpty => amount == 0;
		public bool									hasMax => max >= 0;
		/// <summary>
		/// Amount as a fraction of max, e.g. 3 of 4 gives 0.75; only meaningful when hasMax is
		/// true.
		/// </summary>
		public float								percent => (float)amount / max;

		#endregion

		/// <summary>
		/// The start amount is taken as given, without clamping to max or zero.
		/// </summary>
		public Resource(int startAmount = 0, int max = -1, bool canGoPastMax = false)
		{
			this.startAmount = startAmount;
			this.amount = startAmount;
			this.max = max;
			this.canGoPastMax = canGoPastMax;
		}


		#region BASIC RESOURCE ACTIONS

		public void							SetAmount(float newAmount)
		{
			// Mathf.RoundToInt sends halves to the even neighbour, so 2.5 becomes 2 and 3.5
			// becomes 4.
			SetAmount(Mathf.RoundToInt(newAmount));
		}
		public void							SetAmount(int newAmount)
		{
			// This compares the unclamped request, so asking for 15 when already at a max of 10
			// still raises onChangeAmount and onBecomeMax with a change of 0.
			if (amount == newAmount) return;

			var record = new ResourceChangeRecord(this, amount);
			record.resultAmount = newAmount;
			// The change is derived after clamping: with amount 8 and max 10, SetAmount(15) gives
			// result 10 and change 2, so didBecomeMax is true while didPushMax is false, since 8 +
			// 2 is not above 10.
			record.CalculateChangeAmount();

			amount = record.resultAmount;
			
			// Here onChangeAmount comes before onGain or onLose, the reverse of the order in Gain
			// and Lose.
			onChangeAmount?.Invoke(record);

			if(record.changeAmount > 0)
				onGain?.Invoke(record);

			if(record.changeAmount < 0)
				onLose?.Invoke(record);

			if (record.didBecomeMax)
				onBecomeMax?.Invoke(record);

			if (record.didPushMax)
				onPushedMax?.Invoke(record);

			if (record.didBecomeZero)
				onBecomeZero?.Invoke(record);

			if (record.didPushZero)
				onPushedZero?.Invoke(record);
		}

		public bool							Gain(int addAmount = 1)
		{
			// This constructor clamps only the result and keeps the requested change: with amount
			// 9 and max 10, Gain(3) stores 10 but reports a change of 3, so both didBecomeMax and
			// didPushMax are true.
			var record = new ResourceChangeRecord(this, amount, addAmount);

			// Nothing moved, as with Gain(1) at max or Gain(0), so only the push event can fire
			// and false is returned.
			if(record.startAmount == record.resultAmount)
			{
				if (record.didPushMax)
				{
					onPushedMax?.Invoke(record);
				}
				return false; // didn't gain
			}

			// must check here before firing events, so you can query it in the events
			var wasEmpty = amount == 0;
			amount = record.resultAmount;

			if (wasEmpty)
				onFirstGain?.Invoke(record);
			
			onGain?.Invoke(record);
			onChangeAmount?.Invoke(record);

			if (record.didBecomeMax)
				onBecomeMax?.Invoke(record);

			if (record.didPushMax)
				onPushedMax?.Invoke(record);

			return true; // did gain
		}
		public bool							Lose(int spendAmount = 1)
		{
			// With canGoNegative off and amount 2, Lose(5) clamps the result to 0 while the change
			// stays -5, so didBecomeZero and didPushZero are both true and the call returns true.
			var record = new ResourceChangeRecord(this, amount, -spendAmount);

			if (record.startAmount == record.resultAmount)
			{
				if (record.didPushZero)
				{
					onPushedZero?.Invoke(record);
				}

				return false; // didn't lose
			}

			amount = record.resultAmount;

			onLose?.Invoke(record);
			onChangeAmount?.Invoke(record);

			if (record.didBecomeZero)
				onBecomeZero?.Invoke(record);

			if (record.didPushZero)
				onPushedZero?.Invoke(record);

			return true; // did lose
		}
		
		public bool							LoseAll()
		{
			// At 0 this is Lose(0), which changes nothing, raises no event and returns false.
			return Lose(amount);
		}

		public bool							CanAfford(int checkAmount)
		{
			return amount >= checkAmount;
		}


		public void							GainMax(int addAmount, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
		{
			// With no max this adds to -1, so GainMax(5) gives a max of 4.
			SetMax(max + addAmount, changeBehaviour);
		}
		public void							LoseMax(int loseAmount, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
		{
			// Floored at 0, so this never produces the no-limit value -1; on a resource without a
			// max it yields a max of 0.
			var newMax = Mathf.Max(max - loseAmount, 0);
			SetMax(newMax, changeBehaviour);
		}
		public void							SetMax(int newMax, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
		{
			var prevMax = max;
			// The new max is stored before any amount change, so the clamps inside SetAmount and
			// Gain use it.
			max = newMax;

			switch (changeBehaviour)
			{
				case ResourceMaxBehaviour.NoChange:
				{
					if(hasMax && amount > max && !canGoPastMax)
					{
						SetAmount(max);
					}
				}
				break;

				case ResourceMaxBehaviour.FillToMax:
				{
					SetAmount(max);
				}
				break;
				case ResourceMaxBehaviour.GainDifference:
				{
					// Raising max from 10 to 15 with amount 7 gains 5, ending at 12; lowering it
					// from 10 to 8 with amount 9 clamps the amount to 8.
					var maxDiff = newMax - prevMax;
					if(maxDiff > 0)
					{
						Gain(maxDiff);
					}
					else if(hasMax && amount > max && !canGoPastMax)
					{
						SetAmount(max);
					}
				}
				break;
			}

			// Runs after any amount events raised by the switch above.
			if(newMax != prevMax)
				onChangeMax?.Invoke(prevMax, newMax);
		}

		public void							FillToMax()
		{
			// An amount already past max is left alone rather than lowered to max.
			if (canGoPastMax && amount > max) return;

			SetAmount(max);
		}


		#endregion

		public override string				ToString()
		{
			if (!hasMax)
			{
				return $"({amount})";
			}

			return $"({amount}/{max})";
		}

		/// <summary>
		/// This converts a resource to an int (returns the amount).
		/// Useful if you want to stick a resource in an int slot or do math with it.
		/// </summary>
		public static implicit operator				int(Resource r)
		{
			return r.amount;
		}
	}
}

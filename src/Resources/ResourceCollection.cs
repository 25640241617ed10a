/*
 * Holds a list of objects as a countable resource with an optional max, telling each item when it
 * is added or removed and raising events for each change. Spend takes items out one at a time
 * through Remove, picking the first, last or a random item as spendMethod says, so each taken item
 * raises its own onLose and onChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vo;

namespace BeastBreaker.Resources
{


	public class ResourceCollection<T> where T : IResourceObject<T>
	{
		public Action					onFirstGain;

		public Action<T>				onGain;
		public Action<T>				onLose;

		public Action					onLoseAll;
		public Action					onChange;
		public Action					onNewMax;
		public Action					onPushedMax;
		public Action					onShuffle;

		public List<T>					collection { get;private set; }
		public SpendMethod				spendMethod { get; private set; }
		public int						max { get; private set; }
		public MonoBehaviour			owner { get; private set; }

		public int						amount => collection.Count;

		public ResourceCollection(MonoBehaviour owner, 
			List<T> startCollection = null, 
			SpendMethod spendMethod = SpendMethod.RANDOM,
			int max = -1)
		{
			this.owner = owner;
			// The starting list is copied, and its items are not passed to OnAddedToCollection.
			collection = startCollection != null ? new List<T>(startCollection) : new List<T>();
			this.spendMethod = spendMethod;
			this.max = max;
		}

		public bool						hasMax => max >= 0;

		public void						Add(List<T> list)
		{
			foreach (var item in list)
			{
				Add(item);
			}
		}
		public void						Add(T obj)
		{
			// Being at max only raises onPushedMax; the item is still added, so the count can pass
			// max.
			if (hasMax && amount == max)
			{
				onPushedMax?.Invoke();
			}

			var wasEmpty = amount == 0;

			collection.Add(obj);
			obj.OnAddedToCollection(this);

			if(wasEmpty) onFirstGain?.Invoke();

			onGain?.Invoke(obj);
			onChange?.Invoke();
		}

		public T						Remove(T obj)
		{
			collection.Remove(obj);
			obj.OnRemovedFromCollection(this);

			onLose?.Invoke(obj);
			onChange?.Invoke();

			// Follows after every removal that leaves the list empty.
			if (amount == 0) onLoseAll?.Invoke();

			return obj;
		}
		public T						Remove()
		{
			// On an empty collection Spend returns an empty list, so indexing it throws.
			return Spend(1)[0];
		}

		public List<T>					Spend(int spendamount)
		{
			// Spend(5) on three items takes three.
			spendamount = Mathf.Min(spendamount, amount);

			var spent = new List<T>();

			if (spendamount == 0) return spent;

			spendamount = Mathf.Min(spendamount, amount);

			for (int i = 0; i < spendamount; i++)
			{
				if(amount == 0) break;

				switch (spendMethod)
				{
					case SpendMethod.FIRST:
						spent.Add(Remove(collection[0]));
					break;

					case SpendMethod.LAST:
						spent.Add(Remove(collection[collection.Count - 1]));
					break;

					case SpendMethod.RANDOM:
						spent.Add(Remove(VoHelp.PickRandom(collection)));
					break;
				}
			}

			return spent;
		}

		public List<T>					SpendAll()
		{
			return Spend(amount);
		}
		public List<T>					RemoveAll()
		{
			return SpendAll();
		}

		public void						SetMax(int newMax)
		{
			// Items above a lowered max are kept.
			max = newMax;

			onNewMax?.Invoke();
			onChange?.Invoke();
		}

		public void						Shuffle()
		{
			collection.Shuffle();
			onShuffle?.Invoke();
		}

		public bool						CanAfford(int checkamount)
		{
			return amount >= checkamount;
		}

		public bool						Contains(T obj)
		{
			return collection.Contains(obj);
		}
	}
}

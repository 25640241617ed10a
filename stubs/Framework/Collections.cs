// Stand-in written for this project: the maker's framework draw pile (VoDeck) and object pool (PrefabPool).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VoDeck<T>
{
	readonly List<T> drawPile;
	readonly List<T> discardPile = new List<T>();

	public bool removeDraws { get; set; }

	public int count => drawPile.Count;

	public VoDeck(int capacity = 0)
	{
		drawPile = new List<T>(capacity);
	}

	public void Add(T card, int copies = 1)
	{
		for (var i = 0; i < copies; i++)
		{
			drawPile.Add(card);
		}
	}

	public void Remove(T card)
	{
		drawPile.Remove(card);
		discardPile.Remove(card);
	}

	public void AddRange(IEnumerable<T> cards)
	{
		drawPile.AddRange(cards);
	}

	public void Shuffle()
	{
		drawPile.AddRange(discardPile);
		discardPile.Clear();
		Vo.VoHelp.ShuffleList(drawPile);
	}

	public T Draw()
	{
		if (drawPile.Count == 0) Shuffle();
		if (drawPile.Count == 0) return default;
		var card = drawPile[0];
		drawPile.RemoveAt(0);
		if (!removeDraws) discardPile.Add(card);
		return card;
	}
}

public class PrefabPool : MonoBehaviour
{
	public GameObject prefab;

	public Transform parent;

	readonly List<GameObject> spawned = new List<GameObject>();

	public T Spawn<T>() where T : Component
	{
		var obj = spawned.FirstOrDefault(o => o != null && !o.activeSelf);
		if (obj == null)
		{
			obj = Instantiate(prefab, parent != null ? parent : transform);
			spawned.Add(obj);
		}
		obj.transform.SetAsLastSibling();
		obj.SetActive(true);
		return obj.GetComponent<T>();
	}

	public void Despawn<T>(T item) where T : Component
	{
		if (item != null) item.gameObject.SetActive(false);
	}

	public void DespawnAll()
	{
		foreach (var obj in spawned.Where(o => o != null))
		{
			obj.SetActive(false);
		}
	}

	public List<T> GetAll<T>() where T : Component
	{
		return spawned.Where(o => o != null && o.activeSelf).Select(o => o.GetComponent<T>()).ToList();
	}
}

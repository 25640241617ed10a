/*
 * Creates Unity objects in code by composing a few helpers. Obj parents a new GameObject, and Text
 * and Button build on it. Label and ValueLabel pair a name text with a formatted value. Pool,
 * Shake, AimView and Data make pools, shake assets, aim views and text assets.
 */
using System.IO;
using BeastBreaker.Player;
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
	/// <summary>
	/// Builds objects the way scene and prefab files would: inactive roots, named children, texts and
	/// buttons.
	/// </summary>
	public static class Kit
	{
		public static GameObject Root(string name)
		{
			// Starts inactive, so components added beneath it stay dormant until the caller
			// activates the root after wiring their fields.
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		public static GameObject Obj(string name, Transform parent, bool active = true)
		{
			var go = new GameObject(name);
			go.SetActive(active);
			// Passing false keeps the new object's local position, rotation and scale instead of
			// preserving its world placement.
			go.transform.SetParent(parent, false);
			return go;
		}

		public static GameObject Obj(string name, GameObject parent, bool active = true)
		{
			return Obj(name, parent.transform, active);
		}

		public static TMP_Text Text(GameObject parent, string name, string text = "")
		{
			var t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
			t.text = text;
			return t;
		}

		public static Button Button(GameObject parent, string name, string label)
		{
			var go = Obj(name, parent);
			Text(go, "Label", label);
			return go.AddComponent<Button>();
		}

		public static ResourceLabelView Label(GameObject parent, string name, string format, bool colon = true)
		{
			var row = Obj(name, parent);
			// With colon set, a row named "Turns" shows "Turns:"; the formatted value goes into a
			// sibling child named "Value".
			Text(row, "Name", colon ? name + ":" : name);
			return ValueLabel(row, "Value", format);
		}

		public static ResourceLabelView ValueLabel(GameObject parent, string name, string format)
		{
			var value = Text(parent, name);
			var label = value.gameObject.AddComponent<ResourceLabelView>();
			label.label = value;
			label.format = format;
			return label;
		}

		public static PrefabPool Pool(GameObject parent, string name, GameObject prefab)
		{
			var pool = Obj(name, parent).AddComponent<PrefabPool>();
			pool.prefab = prefab;
			return pool;
		}

		public static ShakeDefinition Shake(string name)
		{
			var shake = ScriptableObject.CreateInstance<ShakeDefinition>();
			shake.name = name;
			return shake;
		}

		public static AimView AimView(Transform prefabs, string name, string arrow, bool arrowShown, string line)
		{
			var obj = Obj(name, prefabs);
			var view = obj.AddComponent<AimView>();
			view.remainderLine = Obj("Remainder", obj).AddComponent<LineRenderer>();
			// The arrow child takes the caller's name and is shown only when arrowShown is true,
			// while NoMove always starts hidden.
			view.arrow = Obj(arrow, obj, arrowShown);
			view.noMoveDisplay = Obj("NoMove", obj, false);
			view.remainingField = Text(obj, "Remaining");
			// The line template sits under prefabs, not under the view, and becomes the prefab of
			// the view's Lines pool.
			var lineObj = Obj(line, prefabs);
			lineObj.AddComponent<LineRenderer>();
			lineObj.AddComponent<AimLine>();
			view.linePool = Pool(obj, "Lines", lineObj);
			return view;
		}

		public static TextAsset Data(string file)
		{
			// Reads the whole file from a Data folder beside the application base directory; a
			// missing file makes File.ReadAllText throw, and the asset is named after the file.
			return new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", file))) { name = file };
		}
	}
}

// Stand-in written for this project: TextMeshPro's link lookup (text info with the <link> tags of the text, and the link under the pointer, which the host's hover command names).
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
	public struct TMP_LinkInfo
	{
		internal string id;

		public string GetLinkID() => id;
	}

	public class TMP_TextInfo
	{
		static readonly Regex linkTag = new Regex("<link=(?:\"([^\"]*)\"|'([^']*)'|([^>]*))>(.*?)</link>", RegexOptions.Singleline);
		static readonly ConditionalWeakTable<TMP_Text, TMP_TextInfo> cache = new ConditionalWeakTable<TMP_Text, TMP_TextInfo>();

		string source;

		public TMP_LinkInfo[] linkInfo { get; private set; } = new TMP_LinkInfo[0];

		public static TMP_TextInfo Of(TMP_Text text)
		{
			var info = cache.GetValue(text, t => new TMP_TextInfo());
			if (info.source != text.text) info.Parse(text.text);
			return info;
		}

		void Parse(string text)
		{
			source = text;
			var matches = linkTag.Matches(text);
			linkInfo = new TMP_LinkInfo[matches.Count];
			for (var i = 0; i < matches.Count; i++)
			{
				var m = matches[i];
				var id = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
				linkInfo[i] = new TMP_LinkInfo { id = id };
			}
		}
	}

	public static class TMP_TextExtensions
	{
		extension(TMP_Text text)
		{
			public TMP_TextInfo textInfo => TMP_TextInfo.Of(text);
		}
	}

	public static class TMP_TextUtilities
	{
		public static string hoveredLink;

		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			if (hoveredLink == null) return -1;
			var links = TMP_TextInfo.Of(text).linkInfo;
			for (var i = 0; i < links.Length; i++)
			{
				if (links[i].GetLinkID() == hoveredLink) return i;
			}
			return -1;
		}
	}
}

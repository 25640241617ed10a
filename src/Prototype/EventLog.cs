/*
 * Appends lines to a scrolling text log and keeps the view pinned to the bottom after each new
 * line.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Prototype
{
	public class EventLog : VoSingleton<EventLog>
	{
		public TMP_Text logField;

		public ScrollRect scrollRect;

		private int dirty;

		public void Log(string newLine)
		{
			logField.text = logField.text + "\n" + newLine;
			dirty = 2;
		}

		private void LateUpdate()
		{
			if(dirty > 0)
			{
				// (0,0) is the bottom of the scroll area; each Log call repeats this snap on two
				// LateUpdates.
				scrollRect.normalizedPosition = new Vector2(0, 0);
				dirty--;
			}
		}
	}
}

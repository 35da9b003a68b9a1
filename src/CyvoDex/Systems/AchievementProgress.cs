/*
 * Saved unlock state and counter for one achievement, matched by ID.
 */
using System;

namespace CyvoDex.Systems
{
	[Serializable]
	public class AchievementProgress
	{
		public string achievementID;
		public bool unlocked;
		public int progress;
	}
}

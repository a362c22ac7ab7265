/*
 * Holds one serializable challenge definition, with the player's progress, and builds its display
 * text.
 */
using UnityEngine;

namespace Challenges
{
	[System.Serializable]
	public class Challenge
	{
		public string title;
		public string description;

		public int goal;
		public ChallengeType type;

		public int maximumGoal;
		public bool isResetOnRaceStart;
		public bool isWithoutDying;

		public int challengeStep = 1;

		[HideInInspector] public int currentProgress;
		[HideInInspector] public int reward;

		public bool IsCompleted()
		{
			return currentProgress >= goal;
		}

		public string FullDescription()
		{
			// description is a format string with goal filled in as {0}: "Jump {0} times" with
			// goal 3 gives "Jump 3 times". The two suffixes are then appended in a fixed order.
			string result = string.Format(description, goal);

			if (isResetOnRaceStart)
			{
				result += " in a single race";
			}

			if (isWithoutDying)
			{
				result += " without dying";
			}

			return result;
		}
	}
}

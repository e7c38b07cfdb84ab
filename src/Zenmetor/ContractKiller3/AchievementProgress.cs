/*
 * Tracks progress toward a single achievement. Create looks up the achievement's property kind,
 * builds the matching subclass and stamps the type on it. Callers then feed string data to Update
 * and ask GetPercentage how far the stored progress is toward a string target. The base class
 * ignores updates and always reports zero percent.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[Serializable]
	public class AchievementProgress
	{
		public AchievementType	_type;

		public AchievementProgress()
		{
		}

		public AchievementType Type()
		{
			return _type;
		}

		//Factory
		public static AchievementProgress Create(AchievementType achievementType)
		{
			AchievementProp achievementProp = AchievementRef.GetAchievementPropByType(achievementType);

			AchievementProgress achievementProgress = null;

			// A property kind with no case here leaves the result null, so Create returns null and
			// no type is set.
			switch (achievementProp)
			{
			case AchievementProp.Countable:
				achievementProgress = new AchievementProgress_Countable();
				break;

			case AchievementProp.Integer:
				achievementProgress = new AchievementProgress_Integer();
				break;
				
			case AchievementProp.String:
				achievementProgress = new AchievementProgress_String();
				break;
			};

			if (achievementProgress != null)
				achievementProgress._type = achievementType;

			return achievementProgress;
		}

		public virtual void Update(string data)
		{
		}

		public virtual float GetPercentage(string achievementParameter)
		{
			return 0f;
		}

		class Logger
		: LoggerSingleton< Logger >
		{
			public Logger()
			{
				LoggerSingleton< Logger >.SetLoggerName( "Achievements.AchievementProgress" );
			}
		}
	}

	[Serializable]
	public class AchievementProgress_Countable
	: AchievementProgress
	{
		public int _count;

		public AchievementProgress_Countable()
		{
		}

		/// <summary>
		/// Adds to the running total, so updates of "2" then "3" give a count of 5; non-numeric
		/// data makes int.Parse throw.
		/// </summary>
		public override void Update(string data)
		{
			_count += int.Parse(data);
		}

		public override float GetPercentage(string achievementParameter)
		{
			int count = int.Parse(achievementParameter);
			// Multiplying by 100f first makes the division happen in float, so a count of 3
			// against the target "10" gives 30 rather than 0.
			return (100f * _count)/count;
		}

		class Logger
		: LoggerSingleton< Logger >
		{
			public Logger()
			{
				LoggerSingleton< Logger >.SetLoggerName( "Achievements.AchievementProgress_Countable" );
			}
		}
	}

	[Serializable]
	public class AchievementProgress_Integer
	: AchievementProgress
	{
		public int _value;

		public AchievementProgress_Integer()
		{
		}

		public override void Update(string data)
		{
			// Replaces the stored value instead of adding to it, so only the latest update counts.
			_value = int.Parse(data);
		}

		public override float GetPercentage(string achievementParameter)
		{
			int count = int.Parse(achievementParameter);
			return (100f * _value)/count;
		}

		class Logger
		: LoggerSingleton< Logger >
		{
			public Logger()
			{
				LoggerSingleton< Logger >.SetLoggerName( "Achievements.AchievementProgress_Integer" );
			}
		}
	}
}

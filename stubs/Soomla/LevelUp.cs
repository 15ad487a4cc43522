// Small replacement of the Soomla SDK: LevelUp worlds, levels, scores, missions and gates. Records,
// completions and completion counts are kept through KeyValueStorage, so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Soomla.Levelup
{
	public static class SoomlaLevelUp
	{
		private static World _initialWorld;
		private static string _worldDataPath;

		// A new persistentDataPath is a fresh start of the game, so the world of the old one is gone.
		public static World InitialWorld
		{
			get { return _worldDataPath == Application.persistentDataPath ? _initialWorld : null; }
		}

		public static void Initialize(World initialWorld)
		{
			_initialWorld = initialWorld;
			_worldDataPath = Application.persistentDataPath;
		}

		public static Level GetLevel(string id)
		{
			return Find(InitialWorld, w => w.ID == id ? w as Level : null);
		}

		public static Score GetScore(string id)
		{
			return Find(InitialWorld, w => w.Scores.FirstOrDefault(s => s.ID == id));
		}

		public static Mission GetMission(string id)
		{
			return Find(InitialWorld, w => w.Missions.FirstOrDefault(m => m.ID == id));
		}

		public static Gate GetGate(string id)
		{
			return Find(InitialWorld, w => w.Gate != null && w.Gate.ID == id ? w.Gate
				: w.Missions.Select(m => m.Gate).FirstOrDefault(g => g.ID == id));
		}

		private static T Find<T>(World world, Func<World, T> pick) where T : class
		{
			if (world == null)
			{
				return null;
			}
			T found = pick(world);
			for (int i = 0; found == null && i < world.InnerWorldsList.Count; i++)
			{
				found = Find(world.InnerWorldsList[i], pick);
			}
			return found;
		}
	}

	public class World
	{
		public string ID;
		public Gate Gate;
		public List<World> InnerWorldsList = new List<World>();
		public List<Score> Scores = new List<Score>();
		public List<Mission> Missions = new List<Mission>();

		public World(string id)
		{
			ID = id;
		}

		public void AddInnerWorld(World world)
		{
			InnerWorldsList.Add(world);
		}

		public void AddScore(Score score)
		{
			Scores.Add(score);
		}

		public void AddMission(Mission mission)
		{
			Missions.Add(mission);
		}
	}

	public class Level : World
	{
		public enum LevelState { Idle, Running, Paused, Ended, Completed }

		public string Name;
		public LevelState State { get; private set; }

		public Level(string id) : base(id)
		{
		}

		/// <summary>
		/// Unlike Soomla's Level.Start, this does not check the level's gate, return a result or
		/// post a started event; it only sets Running.
		/// </summary>
		public void Start()
		{
			State = LevelState.Running;
		}

		/// <summary>
		/// Completed: each score keeps its temporary value as record where it beats the old one, the
		/// level counts one more completion and is marked completed. Otherwise nothing is kept.
		/// </summary>
		public void End(bool completed)
		{
			if (State != LevelState.Running && State != LevelState.Paused)
			{
				return;
			}
			foreach (Score score in Scores)
			{
				score.Reset(completed);
			}
			if (completed)
			{
				// Unlike Soomla's Level.End, no times-played count, play durations or ended and
				// completed events are kept or posted here; only the completion count and flag are
				// stored.
				KeyValueStorage.SetValue(LevelStorage.TimesKey(ID), (LevelStorage.GetTimesCompleted(this) + 1).ToString());
				KeyValueStorage.SetValue(LevelStorage.WorldCompletedKey(ID), bool.TrueString);
			}
			State = completed ? LevelState.Completed : LevelState.Ended;
		}
	}

	public static class LevelStorage
	{
		internal static string TimesKey(string id) { return "soomla.levelup.levels." + id + ".timesCompleted"; }
		internal static string WorldCompletedKey(string id) { return "soomla.levelup.worlds." + id + ".completed"; }

		public static int GetTimesCompleted(Level level)
		{
			return int.Parse(KeyValueStorage.GetValue(TimesKey(level.ID)) ?? "0");
		}
	}

	public class Score
	{
		public string ID;
		public string Name;
		public bool HigherBetter;
		public double StartValue;
		private double _tempScore;

		public Score(string id, string name, bool higherBetter)
		{
			ID = id;
			Name = name;
			HigherBetter = higherBetter;
		}

		public void SetTempScore(double score)
		{
			_tempScore = score;
		}

		private string RecordKey { get { return "soomla.levelup.scores." + ID + ".record"; } }

		internal bool HasRecordReached(double desired)
		{
			string record = KeyValueStorage.GetValue(RecordKey);
			return record != null && Reaches(double.Parse(record, CultureInfo.InvariantCulture), desired);
		}

		internal void Reset(bool save)
		{
			if (save && !HasRecordReached(_tempScore))
			{
				KeyValueStorage.SetValue(RecordKey, _tempScore.ToString("R", CultureInfo.InvariantCulture));
			}
			_tempScore = StartValue;
		}

		private bool Reaches(double value, double desired)
		{
			return HigherBetter ? value >= desired : value <= desired;
		}
	}

	public abstract class Mission
	{
		public string ID;
		public string Name;
		public Gate Gate;

		protected Mission(string id, string name)
		{
			ID = id;
			Name = name;
		}

		public bool IsCompleted()
		{
			return Gate.IsOpen();
		}
	}

	/// <summary>Completed once its score's record reaches the desired record; its Gate is that record gate.</summary>
	public class RecordMission : Mission
	{
		public RecordMission(string id, string name, string associatedScoreId, double desiredRecord) : base(id, name)
		{
			Gate = new RecordGate(id + "_gate", associatedScoreId, desiredRecord);
		}
	}

	public abstract class Gate
	{
		public string ID;

		protected Gate(string id)
		{
			ID = id;
		}

		/// <summary>
		/// Abstract here: Soomla's Gate.IsOpen reads a stored open flag, while these stub gates
		/// recompute it from the record or completion on each call.
		/// </summary>
		public abstract bool IsOpen();
	}

	public class RecordGate : Gate
	{
		public string AssociatedScoreId;
		public double DesiredRecord;

		public RecordGate(string id, string associatedScoreId, double desiredRecord) : base(id)
		{
			AssociatedScoreId = associatedScoreId;
			DesiredRecord = desiredRecord;
		}

		public override bool IsOpen()
		{
			Score score = SoomlaLevelUp.GetScore(AssociatedScoreId);
			return score != null && score.HasRecordReached(DesiredRecord);
		}
	}

	/// <summary>Open once the world (a level) it names has been completed.</summary>
	public class WorldCompletionGate : Gate
	{
		public string AssociatedWorldId;

		public WorldCompletionGate(string id, string associatedWorldId) : base(id)
		{
			AssociatedWorldId = associatedWorldId;
		}

		public override bool IsOpen()
		{
			return KeyValueStorage.GetValue(LevelStorage.WorldCompletedKey(AssociatedWorldId)) != null;
		}
	}
}

/*
 * The player's saved progress as one protobuf record: the file version, tutorial and popup flags,
 * progress per level by name, almanac unlocks, identity strings, and per-level survey and resume
 * flags. Collections start empty, so a new player begins with none.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class PlayerProgressProto
	{
		/// <summary>
		/// DefaultValue matches the initializer: a beta-version file leaves this field out, and a
		/// missing field reads back as beta.
		/// </summary>
		[ProtoMember(1), DefaultValue((int)ProgressVersion.beta)]
		public int m_version = (int)ProgressVersion.beta;
		[ProtoMember(2)]
		public int m_tutorialLevelsCompleted;
		[ProtoMember(3)]
		public bool m_hasSeenWorldMapTutorial;
		[ProtoMember(4)]
		public bool m_hasSeenEndOfAlphaPopup;
		[ProtoMember(5)]
		public bool m_hasSeenEndOfEAPopup;
		[ProtoMember(6)]
		public bool m_clickedOnFirstSpice;
		[ProtoMember(7)]
		public bool m_foundFirstSpice;
		[ProtoMember(8)]
		public Dictionary<string, LevelProgressProto> m_normalLevelProgress = new Dictionary<string, LevelProgressProto>();
		[ProtoMember(9)]
		public int m_almanacUseCount;
		/// <summary>
		/// Tower pages are unlocked by asset name, so this list holds TowerAlmanacData asset names.
		/// </summary>
		[ProtoMember(10)]
		public List<string> m_unlockedTowerPages = new List<string>();
		/// <summary>
		/// Creep pages are unlocked and viewed by CreepAlmanacData asset name, so this list and the
		/// viewed list below hold those names.
		/// </summary>
		[ProtoMember(11)]
		public List<string> m_unlockedCreepPages = new List<string>();
		[ProtoMember(12)]
		public List<string> m_creepPagesViewed = new List<string>();
		[ProtoMember(13)]
		public bool m_hasUploadedHardwareInfo;
		[ProtoMember(14)]
		public string m_lastLevel = string.Empty;
		[ProtoMember(15)]
		public int m_placeTheCakeHintCount;
		[ProtoMember(16)]
		public string m_uuid = string.Empty;
		[ProtoMember(17)]
		public string m_vanityName = string.Empty;
		[ProtoMember(18)]
		public Dictionary<string, bool> m_surveyTakenForLevel = new Dictionary<string, bool>();
		[ProtoMember(19)]
		public bool m_hidePostLevelSurvey;
		[ProtoMember(20)]
		public bool m_hasSeenWormGotAwayTutorial;
		[ProtoMember(21)]
		public Dictionary<string, bool> m_resumeActiveForLevel = new Dictionary<string, bool>();
		[ProtoMember(22)]
		public bool m_hasChopped;
		[ProtoMember(23)]
		public bool m_hasSeenNewChallengeLevelsTutorial;
	}
}

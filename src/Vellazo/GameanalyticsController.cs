/*
 * Wraps GameAnalytics design events: a key and a value are joined into one event name and sent.
 * The class holds no state, so each script keeps its own instance. The constants list the keys
 * used for these events.
 */
using UnityEngine;

namespace Vellazo
{
	public class GameanalyticsController 
	{
		//Types for EventKey
		public const string LOGINGOOGLEPLAY = "GooglePlay";
		public const string SURVIVALSTAGE1 = "SurvivalStage1";
		public const string SURVIVALSTAGE2 = "SurvivalStage2";
		public const string SURVIVALSTAGE3 = "SurvivalStage3";
		public const string SURVIVALSTAGE4 = "SurvivalStage4";
		public const string SURVIVALSTAGELOSE1 = "SurvivalStageLose1";
		public const string SURVIVALSTAGELOSE2 = "SurvivalStageLose2";
		public const string SURVIVALSTAGELOSE3 = "SurvivalStageLose3";
		public const string SURVIVALSTAGELOSE4 = "SurvivalStageLose4";
		public const string RANKING = "Ranking";
		public const string ACHIEVEMENTS = "Achievements";
		public const string STORY = "Story";
		public const string STORYLOSE = "StoryLose";
		public const string COMPLETEGAME = "CompleteGame";

		public void SendAnalytics(string eventKey, string eventValue)
		{
			// For example, SendAnalytics("Ranking", "RankingView") sends the event "Ranking:
			// RankingView".
			string sendKey = eventKey + ": " + eventValue;
			GA.API.Design.NewEvent(sendKey);
		}
	}
}

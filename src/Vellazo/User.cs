/*
 * Player data kept as one object: [Serializable] lets Persistence.SaveToDisk write it with
 * BinaryFormatter, and the constructor sets the starting values. Stage controllers read and change
 * these properties directly during play.
 */
using UnityEngine;
using System;

namespace Vellazo {
	[Serializable]
	public class User {	
		
		public float life {get;set;}
		public float maxlife {get;set;}

		/// <summary>
		/// Floats, so HUD ratios such as life / maxlife divide without integer truncation.
		/// </summary>
		public float ballsCaptured {get;set;}
		public float maxBallsCapturedStage1 { get; set;}
		public float maxBallsCapturedStage2 { get; set;}
		public float maxBallsCapturedStage3 { get; set;}

		public float maxBallsCapturedSurvivalStage1 { get; set;}
		public float maxBallsCapturedSurvivalStage2 { get; set;}
		public float maxBallsCapturedSurvivalStage3 { get; set;}
		public float maxBallsCapturedSurvivalStage4 { get; set;}

		public bool stage4Block { get; set;}
		/// <summary>
		/// Eight flags; the stage-4 survival controller sets indexes 1, 3 and 6 to true when it
		/// unlocks the matching achievements.
		/// </summary>
		public bool[] achievementBlock { get; set;}
		
		public int ballsCapturedStory { get; set; }
		public int ballsCapturedSurvival { get; set; }

		public bool difficultyNormal { get; set; }
		public bool difficultyHard { get; set; }
		public bool difficultyHardBlock { get; set; }

		public bool soundActive { get; set; }
		
		public User(){			
			life = 3;
			maxlife = 3;
			ballsCaptured = 0;
			// Story-stage targets of 400, 800 and 1150; Stage2ViewController divides captures by
			// the 800 to fill its score bar.
			maxBallsCapturedStage1 = 400;
			maxBallsCapturedStage2 = 800;
			maxBallsCapturedStage3 = 1150;
			maxBallsCapturedSurvivalStage1 = 0;
			maxBallsCapturedSurvivalStage2 = 0;
			maxBallsCapturedSurvivalStage3 = 0;
			maxBallsCapturedSurvivalStage4 = 0;
			stage4Block = true;
			achievementBlock = new bool[8];
			ballsCapturedStory = 0;
			ballsCapturedSurvival = 0;
			// Normal is on by default; MainMenu reports Normal whenever both difficulty flags are
			// true.
			difficultyNormal = true;
			difficultyHard = false;
			difficultyHardBlock = false;
			soundActive = true;
		}		
	}
}

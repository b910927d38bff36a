using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using Vellazo;

// The host started in a fresh engine, with its cache in a folder of its own unless another start's is given.
sealed class Game
{
	public readonly string Cache;
	public string Log = "";

	public Game(string cache = null)
	{
		Cache = cache ?? Directory.CreateTempSubdirectory().FullName;
		Capture(() => Host.Start(Cache));
	}

	// Feeds the host's command loop; returns what it printed.
	public string Do(params string[] commands) => Capture(() => Host.Run(new StringReader(string.Join("\n", commands))));

	string Capture(Action action)
	{
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		Log += output;
		return output.ToString();
	}

	public User User => AppController.GetInstance().user;
	public User Saved => (User)Persistence.LoadFromDisk("User");
	public PlayGamesPlatform Platform => (PlayGamesPlatform)Social.Active;
	public T Find<T>(string name) where T : class => GameObject.Find(name)?.GetComponent<T>();
	public string Text(string label) => Find<dfLabel>(label).Text;

	// Runs until an object of that name is in the scene, five minutes at the most.
	public GameObject WaitFor(string name)
	{
		for (int i = 0; i < 3000 && GameObject.Find(name) == null; i++) Do("wait 0.1");
		return GameObject.Find(name);
	}

	public Game Menu()
	{
		Do("wait 3.1");
		return this;
	}

	public Game SignIn()
	{
		Do("click MainMenuViewController.OnButtonClikGooglePlay");
		return this;
	}

	// Story stage 1 to 3, each earlier stage won with a target of one ball more.
	public Game Story(int stage)
	{
		Do("click MainMenuViewController.OnButtonClikPlay", "wait 0.1");
		for (int won = 1; won < stage; won++)
		{
			if (won == 1) User.maxBallsCapturedStage1 = 1;
			else User.maxBallsCapturedStage2 = 2;
			WaitFor("Ball(Clone)");
			Do("tap Ball(Clone)", "wait 2.1");
		}
		return this;
	}

	public Game Survival(int stage)
	{
		Do("click MainMenuViewController.OnButtonClikSurvival", "wait 0.1", "click SurvivalViewController.OnButtonClikStage" + stage, "wait 0.1");
		return this;
	}
}

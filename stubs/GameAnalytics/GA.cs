// Stand-in for the GameAnalytics plug-in's GA API (an analytics service): each design event is printed instead of sent.
using System;

public static class GA
{
	public static readonly GA_API API = new GA_API();
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
}

public class GA_Design
{
	public void NewEvent(string eventName) => Console.WriteLine("GA: " + eventName);
}

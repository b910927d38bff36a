using System.IO;
using UnityEngine;
using Vellazo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PersistenceTests
{
	// Job 20: a user saved and loaded back, a serialized round trip, delete, and null for what can't be read or written.
	[Fact]
	public void PersistenceRoundTripsAndGivesNullForWhatItCannotRead()
	{
		Engine.Reset(Directory.CreateTempSubdirectory().FullName);
		var user = new User { ballsCapturedStory = 42, soundActive = false };
		user.achievementBlock[3] = true;

		Assert.True(Persistence.SaveToDisk(user, "User"));
		var loaded = (User)Persistence.LoadFromDisk("User");
		Assert.Equal(42, loaded.ballsCapturedStory);
		Assert.False(loaded.soundActive);
		Assert.True(loaded.achievementBlock[3]);

		var copy = (User)Persistence.DeserializeObject(Persistence.SerializeObject(user));
		Assert.Equal(42, copy.ballsCapturedStory);

		Assert.True(Persistence.DeleteFromDisk("User"));
		Assert.Null(Persistence.LoadFromDisk("User"));
		Assert.Null(Persistence.SerializeObject(new PersistenceTests()));
	}
}

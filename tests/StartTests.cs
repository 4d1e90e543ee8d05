using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void IgnitionHandsOverToIntro()
	{
		var output = new StringWriter();
		Engine.Reset();
		Engine.Out = output;
		Player.Boot("Ignition");
		Xunit.Assert.Contains("[scene] intro", output.ToString());
		Xunit.Assert.NotNull(Object.FindObjectOfType(typeof(Intro)));
	}
}

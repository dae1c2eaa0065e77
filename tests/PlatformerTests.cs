using com.galviria.platforming;
using UnityEngine;
using Xunit;

public class PlatformerTests : SceneTest {
	[Fact]
	public void FallsOntoSolidGroundStopsAndRunsWhileTheAxisIsHeld() {
		Ground();
		var pc = Player(0, 3);
		bool grounded = false;
		pc.Events.OnGroundedChanged.AddListener(b => grounded = b);
		pc.gameObject.SetActive(true);
		Host.Run(1.5f);
		Assert.True(grounded);
		Assert.Equal(1f, pc.transform.position.y, 3);

		Input.SetAxis("Horizontal", 1);
		Host.Run(0.5f);
		Assert.True(pc.Velocity.x > 4);
		Assert.True(pc.transform.position.x > 1);
		Assert.Equal(1f, pc.transform.position.y, 3);

		Input.SetAxis("Horizontal", 0);
		Host.Run(0.2f);
		Assert.InRange(pc.Velocity.x, 0.01f, 4);
		Host.Run(0.5f);
		Assert.Equal(0f, pc.Velocity.x);
	}
}

using UnityEngine;
using Xunit;

// One class: the engine stand-in is static, so these run one at a time.
public class GameTests
{
	MyRay ray;

	public GameTests()
	{
		// Clears a button left held by an earlier test and steps once, so its up edge fires in the
		// old scene and not in the new level's first frame.
		release();
		PlayerPrefs.SetInt("best", 0);
		Application.builder = Program.build;
		Application.LoadLevel(0);
		ray = Program.ray;
		Application.step();
	}

	static void move(float x, float y)
	{
		Input.mousePosition = new Vector3(x, y, 0);
		Application.step();
	}

	static void press(float x, float y)
	{
		Input.button = true;
		move(x, y);
	}

	static void release()
	{
		Input.button = false;
		Application.step();
	}

	static void wait(float seconds)
	{
		// Counts frames rather than time: wait(.6f) steps while k/64 < 0.6, that is 39 frames,
		// about 0.61 s.
		for (float t = 0; t < seconds; t += Time.deltaTime)
			Application.step();
	}

	Rigidbody[] cards() { return ray.all.GetComponentsInChildren<Rigidbody>(); }

	[Fact]
	public void StartSpringsEveryHingeAndShowsTheScore()
	{
		Assert.Equal(500, Assert.Single(ray.all.GetComponentsInChildren<HingeJoint>()).spring.spring);
		Assert.Equal("27", ray.scoreLabel.text);
	}

	[Fact]
	public void PressesInTheRightStripSpawnACardOrAPair()
	{
		// Presses near the right edge (x 760 of 800) spawn one card at height 500, a pair at 400,
		// and nothing at 200.
		press(760, 500);
		release();
		Assert.Equal(3, cards().Length);
		Assert.Contains(cards()[2].renderer.material, ray.matList);
		press(760, 400);
		release();
		Assert.Equal(5, cards().Length);
		press(760, 200);
		release();
		Assert.Equal(5, cards().Length);
	}

	[Fact]
	public void ACardFollowsThePointerKeepingItsGrabOffset()
	{
		Rigidbody card = cards()[0];
		press(370, 140);
		Vector3 offset = MyRay.hitCenter.point - card.position;
		Assert.True(card.isKinematic && !card.useGravity);
		move(300, 200);
		wait(3);
		// After the drag the card sits at the pointer's hit point minus the offset taken at the
		// press, to within 0.01.
		Assert.True((MyRay.hitCenter.point - offset - card.position).magnitude < .01f);
		release();
		Assert.True(!card.isKinematic && card.useGravity);
	}

	[Fact]
	public void AHighCardScoresOnceSettledAndNotWhileTheButtonIsDown()
	{
		press(760, 500);
		release();
		wait(1);
		// Before the new card settles the label reads 26; 1.6 s in it shows round(10y - 1) for
		// that card's height and stores it as best, while the best label lags another half second.
		Assert.Equal("26", ray.scoreLabel.text);
		wait(.6f);
		string score = Mathf.RoundToInt(cards()[2].position.y * 10 - 1).ToString();
		Assert.Equal(score, ray.scoreLabel.text);
		Assert.Equal(score, PlayerPrefs.GetInt("best").ToString());
		Assert.Equal("my best score: 27", ray.bestScoreLabel.text);
		wait(.5f);
		Assert.Equal("my best score: " + score, ray.bestScoreLabel.text);
		press(760, 500);
		// Holding the button keeps the score from changing.
		wait(2);
		Assert.Equal(score, ray.scoreLabel.text);
	}

	[Fact]
	public void DraggingOnNoCardPansTheCameraWithinItsBounds()
	{
		press(100, 300);
		move(200, 300);
		// 100 pixels of drag move the camera 1.875 units against the pointer; x is held to -20..20
		// and y stays at 4.
		Assert.Equal(-1.875f, Camera.main.transform.position.x, 3);
		move(2000, 1000);
		Assert.Equal(-20, Camera.main.transform.position.x, 3);
		Assert.Equal(4, Camera.main.transform.position.y, 3);
		move(-1000, 300);
		Assert.Equal(20, Camera.main.transform.position.x, 3);
	}

	[Fact]
	public void TheFloaterRisesTowardTheTopCardAndHoldsTheCameraBelow()
	{
		press(760, 500);
		release();
		wait(2);
		float floater = ray.floter.transform.position.y;
		Assert.InRange(floater, 3, cards()[2].position.y);
		press(100, 100);
		move(100, -2000);
		// Dragging far down stops the camera 3 units above the floater.
		Assert.Equal(ray.floter.transform.position.y + 3, Camera.main.transform.position.y, 3);
	}

	[Fact]
	public void RestartBuildsTheSceneAgainKeepingTheBestAndEscapeQuits()
	{
		PlayerPrefs.SetInt("best", 50);
		press(760, 500);
		release();
		ray.OnRestartButton();
		Application.step();
		// Program.ray now names the rebuilt level's component; two cards mean the spawned one is
		// gone, and the best label shows the stored 50.
		Assert.Equal(2, Program.ray.all.GetComponentsInChildren<Rigidbody>().Length);
		Assert.Equal("my best score: 50", Program.ray.bestScoreLabel.text);
		Input.key = KeyCode.Escape;
		Application.step();
		Input.key = KeyCode.None;
		Assert.True(Application.quitting);
	}

	[Fact]
	public void ACardFasterThanOneStartsItsSettlingTimeAgain()
	{
		DraggableCard card = ray.all.GetComponentsInChildren<DraggableCard>()[0];
		wait(1.3f);
		Assert.True(card.hasLowVelosityForEnoughTime);
		// A speed of 1.5 clears the settled flag; it is still clear after 71 more frames (about
		// 1.11 s) and set after 84 (about 1.31 s), so the settling time lies between.
		card.rigidbody.velocity = new Vector3(0, -1.5f, 0);
		Application.step();
		Assert.False(card.hasLowVelosityForEnoughTime);
		card.rigidbody.velocity = new Vector3(0, 0, 0);
		wait(1.1f);
		Assert.False(card.hasLowVelosityForEnoughTime);
		wait(.2f);
		Assert.True(card.hasLowVelosityForEnoughTime);
	}
}

/*
 * Checks single rules of the game by setting column heights, pieces and saved data directly, then
 * calling the controllers or clicking through the host. Aim swaps the current piece for a given
 * shape at a given column. The landing tests count busy blocks before and after a set, so each
 * four-cell piece must add exactly four. After Play the flat ground's top is row 4.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : GameTest {

	/// <summary>
	/// The character stands on row 5 of column 50, and column 51's top decides the move: 4 is
	/// level, 5 is a climb, 3 is a jump down, 2 is a fall and 6 blocks.
	/// </summary>
	[Theory]
	[InlineData(4, Controller2D.PositionType.Normal)]
	[InlineData(5, Controller2D.PositionType.Climb)]
	[InlineData(3, Controller2D.PositionType.JumpDown)]
	[InlineData(2, Controller2D.PositionType.Fall)]
	[InlineData(6, Controller2D.PositionType.Block)]
	public void NextPositionFollowsTheGroundAhead(int top, Controller2D.PositionType expected){
		Play();
		SetTop(51, top);
		Vector3 checkDir = Vector3.right * Grid.blockSize.x + Vector3.up * 8;
		Assert.Equal(expected, Character.GetNextPosition(Grid.columns[50].blocks[5].position, checkDir));
	}

	static readonly int[,] L = { { 1, 1, 1 }, { 1, 0, 0 } };

	/// <summary>
	/// The current piece is removed and started again near the top of the given column; the rotate
	/// button is refreshed because the shape changed.
	/// </summary>
	static PieceBehaviour Aim(int column, int[,] array){
		PieceBehaviour piece = Grid.currentPiece;
		piece.RemovePiece();
		piece.Init(Grid.columns[column].blocks[Grid.tamY - 4], array);
		HUDController.instance.UpdateRotateButton();
		return piece;
	}

	[Fact]
	public void PieceRotatesCounterClockwiseAndTheSquareHasNoRotateButton(){
		Play();
		PieceBehaviour piece = Aim(30, L);
		Assert.True(HUDController.instance.rotateButton.activeSelf);
		Do("click rotateButton");
		// The first array index counts columns, so the L covers 3 columns and 2 rows; turning it
		// counterclockwise gives 3 rows and 2 columns.
		Assert.Equal(new int[,] { { 1, 0 }, { 1, 0 }, { 1, 1 } }, piece.array);
		Assert.Equal(3, piece.columnSize);
		Assert.Equal(2, piece.rowSize);
		Aim(30, new int[,] { { 1, 1 }, { 1, 1 } });
		// A square gets no rotate button.
		Assert.False(HUDController.instance.rotateButton.activeSelf);
		// at the grid's right end a piece that would grow past it is not rotated
		piece = Aim(Grid.tamX - 1, new int[,] { { 1, 1, 1, 1 } });
		Do("click rotateButton");
		Assert.Equal(1, piece.columnSize);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void PieceLandsOnTheHighestGroundUnderItsCells(){
		Play();
		SetTop(30, 5);
		SetTop(31, 4);
		SetTop(32, 8);
		PieceBehaviour piece = Aim(30, L);
		// The L's bottom row rests on column 30 (top 5) and column 31 (top 4), so it lands at row
		// 6; column 32 (top 8) does not count because the L has no cell there.
		Assert.Equal(6, piece.targetYPos);
		int busy = Grid.columns.Sum(c => c.blocks.Count(b => b.busy));
		Do("click setPieceButton");
		Player.Run(1);
		Assert.Equal(busy + 4, Grid.columns.Sum(c => c.blocks.Count(b => b.busy)));
		Assert.Equal(8, Top(30));
		Assert.Equal(6, Top(31));
		// Column 31's cell sits at row 6, which leaves row 5 below it empty.
		Assert.False(Grid.columns[31].blocks[5].busy);
	}

	// A piece moved sideways lands on its new column, not at the height it was aimed at.
	[Fact]
	public void PieceMovedSidewaysLandsOnItsNewColumn(){
		Play();
		SetTop(31, 8);
		PieceBehaviour piece = Aim(32, new int[,] { { 1, 1, 1, 1 } });
		piece.OnMove(PiecesController.SwipeDirection.Left);
		// Over column 31, whose top is 8, the target becomes row 9.
		Assert.Equal(9, piece.targetYPos);
		piece.OnMove(PiecesController.SwipeDirection.Right);
		int busy = Grid.columns.Sum(c => c.blocks.Count(b => b.busy));
		Do("click setPieceButton");
		Player.Run(1);
		Assert.Equal(busy + 4, Grid.columns.Sum(c => c.blocks.Count(b => b.busy)));
		// Moved back, the piece lands on the flat ground of column 32 in rows 5 to 8.
		Assert.Equal(8, Top(32));
	}

	// Stacks higher than the screen shows: each piece still lands on top and adds all four of its blocks.
	[Fact]
	public void PiecesDroppedOnOneColumnStackOnEachOther(){
		Play();
		// Each upright four-block piece raises column 30 by four: 4 to 8, 12 and 16.
		for(int top = 8; top <= 16; top += 4){
			Aim(30, new int[,] { { 1, 1, 1, 1 } });
			int busy = Grid.columns.Sum(c => c.blocks.Count(b => b.busy));
			Do("click setPieceButton");
			Player.Run(1);
			Assert.Equal(busy + 4, Grid.columns.Sum(c => c.blocks.Count(b => b.busy)));
			Assert.Equal(top, Top(30));
		}
	}

	[Fact]
	public void PieceOverTheCharacterIsRefusedAndJustBehindItIsSet(){
		Play();
		Aim(Character.columnID, L);
		int busy = Grid.columns.Sum(c => c.blocks.Count(b => b.busy));
		Do("click setPieceButton");
		Player.Run(0.7f);
		Assert.Equal(busy, Grid.columns.Sum(c => c.blocks.Count(b => b.busy)));
		// The refusal adds no block and plays the negative sound.
		Assert.Equal("negativeSound", AudioManager.instance.source.lastClip.name);
		// the character stops to eat; the piece's right column is the one just behind it
		Game.GiveApple();
		Player.Run(1);
		// The L spans two columns, so aiming two columns back puts its right column just behind
		// the character.
		Aim(Character.columnID - L.GetLength(0), L);
		Do("click setPieceButton");
		Player.Run(0.7f);
		Assert.Equal(busy + 4, Grid.columns.Sum(c => c.blocks.Count(b => b.busy)));
	}

	[Fact]
	public void PoolUsesARecycledItemAgain(){
		Start();
		Transform apple = PoolManager.Spawn("apple");
		apple.GetComponent<PoolItem>().Recycle();
		Assert.False(apple.gameObject.activeSelf);
		// A recycled item is handed out again, shown and moved to the new position.
		Assert.Same(apple, PoolManager.Spawn("apple", Vector3.up));
		Assert.True(apple.gameObject.activeSelf);
		Assert.Equal(Vector3.up, apple.position);
		// While that item is in use, another spawn gives a different object.
		Assert.NotSame(apple, PoolManager.Spawn("apple"));
	}

	[Fact]
	public void BestScoreIsSavedOnlyWhenBeatenOutsideTheTutorial(){
		PlayerPrefs.SetInt("bestScore", 5);
		Play();
		// A score of 3 does not beat the saved 5.
		Game.score = 3;
		Game.OnLost();
		Assert.Equal(5, PlayerPrefs.GetInt("bestScore"));
		Game.score = 7;
		// Even a better score is not saved during tutorial play.
		Game.tutorialPlayTime = true;
		Game.OnLost();
		Assert.Equal(5, PlayerPrefs.GetInt("bestScore"));
		Game.tutorialPlayTime = false;
		Game.OnLost();
		Assert.Equal(7, PlayerPrefs.GetInt("bestScore"));
	}

	[Fact]
	public void NoAppleIsGivenWhileEating(){
		Play();
		Game.appleCount = 3;
		Game.GiveApple();
		Game.GiveApple();
		// The second call comes while the character is eating and takes nothing, so 3 drops to 2
		// only once.
		Assert.Equal(2, Game.appleCount);
	}

	[Fact]
	public void SkinsUnlockOneACallAndAreReadBackAfterARestart(){
		Start();
		// A score of 1000 unlocks just one more skin per call.
		ShopManager.instance.CheckUnlockSkin(1000);
		Assert.Equal(new[] { true, true, false, false, false, false }, ShopManager.instance.items.Select(i => i.unlocked));
		ShopManager.instance.CheckUnlockSkin(1000);
		// The third unlock survives loading the scene again, read back from the preferences.
		Application.LoadLevel(1);
		Player.Run(1);
		Assert.Equal(new[] { true, true, true, false, false, false }, ShopManager.instance.items.Select(i => i.unlocked));
	}

	[Fact]
	public void PurchaseIsRefusedUnpaidAndUnlocksWhenPaid(){
		Start();
		Do("click shopButton");
		Do("wait 2");
		Do("drag 900 300 300 300");
		ShopItem picked = ShopManager.instance.selectedItem;
		string screen = Do("wait 1");
		// The item has no price and shows its unlock score instead.
		Assert.Contains("skinPrice=\"-\"", screen);
		Assert.Contains("skinMeters=\"OR REACH " + picked.unlockScore + " METERS\"", screen);
		Do("click skinBuyButton");
		Assert.False(picked.unlocked);
		// The first buy fails, leaves the item locked and logs the failure event.
		Assert.Contains("purchaseFailedEvent", log.ToString());
		GoogleIAB.purchasesSucceed = true;
		// Once payment succeeds, buying unlocks the skin, shows the play button and saves the
		// item's id.
		Assert.Contains("skinPlayButton", Do("click skinBuyButton") + Do("wait 1"));
		Assert.True(picked.unlocked);
		Assert.Contains(picked.id + ".1.", PlayerPrefs.GetString("skins"));
	}

	[Fact]
	public void PurchasesFoundAtStartUnlockTheirSkins(){
		// A purchase already on record before Start unlocks only the item whose product id it
		// matches.
		GoogleIAB.purchases.Add(new GooglePurchase { productId = "com.sybevel.skin4" });
		Start();
		Assert.True(ShopManager.instance.items[4].unlocked);
		Assert.False(ShopManager.instance.items[3].unlocked);
	}
}

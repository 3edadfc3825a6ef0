public class TutorialBlock {

	// The steps of HUDController.TutorialRoutine, counted by HUDController.currentTutorial.
	public enum TutorialStep { GiveApple, EatApple, Vanish, MoveSides, SetPiece };
}

/*
 * Keeps the running score from event-manager callbacks. Ketchup, mustard and relish hits add 1, 2
 * and 3 points, and bird dodges add a bonus that grows. Each change updates the score text,
 * reports the score to the minigame and redraws the high score line. The first game over pays the
 * score as currency, capped at the max payout.
 */
using UnityEngine;

public class DK_ScoreManager : MonoBehaviour {
	
 	private DK_GameEventManager eventManager;
	public GameObject spawner;
 	private Minigame minigame;

	public int currentScore;
	public int birdsDodged;
	public int bonusThreshold;
	public int currentHighScore;
	
	public TextMesh scoreText;
	public TextMesh highScoreText;
	
	private string highScoreString;
	
	private int maxPayout;
	
	private bool gameOverHandled;
	
	
	private void Start ()
	{
		eventManager = DK_SceneManager.Instance.eventManager;
		minigame = DK_SceneManager.Instance.minigame;

 		eventManager.GameOver += HandleGameOver;
		eventManager.HitKetchupHotDog += HandleHitKetchupHotDog;
		eventManager.HitMustardHotDog += HandleHitMustardHotDog;
		eventManager.HitRelishHotDog += HandleHitRelishHotDog;
		eventManager.BirdDodge += HandleBirdDodge;

		currentScore = 0;
		birdsDodged = 0;
		scoreText.text = currentScore.ToString ();

		currentHighScore = minigame.GetProfileInt("hotdiggity_high_score");

		maxPayout = minigame.GetDataInt("max_payout");

		highScoreString = minigame.GetString("minigame_hotdiggity_highscore");
		
		UpdateHighScore();
	}

	private void HandleHitKetchupHotDog() {
		
		UpdateScore(1);

	}
	
	private void HandleHitMustardHotDog() {
		
		UpdateScore(2);

	}
	
	private void HandleHitRelishHotDog() {
		
		UpdateScore(3);

	}

	private void HandleBirdDodge()
	{
		birdsDodged++;
		
		// The bonus is the dodge count divided by bonusThreshold, rounded up. With a threshold of
		// 5, dodges 1 to 5 earn 1 point each and dodges 6 to 10 earn 2.
		float fBonus = (float)birdsDodged / (float)bonusThreshold;
		
		int bonus = (int)Mathf.Ceil(fBonus);

		UpdateScore(bonus);
	}
	

	
	void UpdateScore(int score) {

		currentScore += score;
		scoreText.text = currentScore.ToString();

		minigame.UpdateCurrentScore(currentScore);
		
		UpdateHighScore();
	}
	
	void UpdateHighScore() {
		
		// The live score is shown once it ties or passes the stored high score, so the label
		// tracks a new record as it is set.
		if (currentScore >= currentHighScore) {
			highScoreText.text = highScoreString + currentScore.ToString();
		} else {
			highScoreText.text = highScoreString + currentHighScore.ToString();
		}
	
	}
	
	/// <summary>
	/// The first game over pays out; later GameOver events in the same game are ignored.
	/// </summary>
	private void HandleGameOver()
	{
		if (gameOverHandled) {
			return;
		}
		gameOverHandled = true;

		minigame.UpdateCurrentScore (currentScore);

		int totalWinnings = currentScore;

		// A score of 120 with a max payout of 100 pays 100.
		if (totalWinnings > maxPayout) {
			totalWinnings = maxPayout;
		}

		minigame.GiveCurrencyWithoutSpawning(totalWinnings, spawner);
	}
}

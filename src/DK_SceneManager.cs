/*
 * Runs a minigame scene by subscribing to game-over and result-state events, then starting the
 * session. The first game over shows the textblock renderer and ends the session 2.5 seconds
 * later. Result-screen changes either raise the player-quit event or reload the scene.
 */
using UnityEngine;
using System.Collections;

public class DK_SceneManager : MonoBehaviour
{
    public DK_GameEventManager eventManager;
    public Minigame minigame;
    public Scene scene;
    public DK_Player player;
    public DK_ScoreManager scoreManager;
    public DK_ObstacleSpawner obstacleSpawner;
	/// <summary>
	/// Stops repeated GameOver events from starting more than one EndSession coroutine.
	/// </summary>
	private bool gameOverTriggered = false;
	
	//just for the dest texture of the lifes
	public MeshRenderer textblock;
	
	public static DK_SceneManager Instance { get; private set; }
	private void Awake()
	{
		// The last component to awake wins, and OnDestroy clears it only if it still points here.
		Instance = this;
	}
	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

    void Start()
    {
        eventManager.GameOver += HandleGameOver;
        
        minigame.OnResultStateChanged += HandleOnResultStateChanged;
        minigame.StartSession();
		
		//just for the dest texture of the lifes
		textblock.enabled = false;
    }

    private void HandleOnResultStateChanged(object sender, System.EventArgs e)
    {

        bool isResultsActive = minigame.GetResultScreenActive();
        if (isResultsActive)
        {
            bool wasQuitGame = minigame.GetPlayerQuitGame();

            if (wasQuitGame)
            {
                eventManager.TriggerPlayerQuit();
            }

        }
        //handle reload
        else if (!minigame.GetExitingFromResults())
        {
            // Results hidden without an exit request means a replay, so the scene reloads.
            scene.Reload();
        }

    }

    void HandleGameOver()
    {
        if (!gameOverTriggered)
        {
            //just for the dest texture of the lifes
			textblock.enabled = true;
		
            StartCoroutine(EndSession());
            gameOverTriggered = true;   
		}
    }

    IEnumerator EndSession()
    {
		yield return new WaitForSeconds(2.5f);
        minigame.EndSession();
    }

}

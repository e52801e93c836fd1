/*
 * Handles scene-level flow: new-game stats, pause, cursor state, credits and the Game_Over return.
 * Start reads the active scene and the LastSceneIndex preference to decide what to set up. Update
 * lets Escape toggle Pause and ContinueGame in gameplay scenes when no fight or dialogue is
 * running, and keeps the cursor matching that state. On Game_Over it waits five seconds before any
 * key reloads scene 0. NewGame and QuitGame write the preference that Start later checks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu_Controller : MonoBehaviour
{
    public Player playerObj;

    public TMP_Text playerName;

    public TMP_Text playerLvl;

    public TMP_Text playerCurExp;

    public TMP_Text playerMaxExp;

    public TMP_Text currentPlayerHP;

    public TMP_Text maxPlayerHP;

    public TMP_Text currentPlayerMP;

    public TMP_Text maxPlayerMP;

    public TMP_Text playerStr;

    public TMP_Text playerMag;

    public TMP_Text playerDef;

    public TMP_Text playerSpd;

    public GameObject PauseMenuUI;

    public AudioSource[] stageSounds;

    public GameObject player;

    public GameObject credits;

    

    public Combat_Handler combatHandler;

    public Dialogue_Handler dialogueHandler;

    public Player newPlayer;

    public bool isPaused = false;

    private float timer;

    void Start()
    {
        // GetInt returns 0 when the key is missing, so a first launch, or a run after QuitGame,
        // also resets the player.
        if (SceneManager.GetActiveScene().name == "First_Scene" && PlayerPrefs.GetInt("LastSceneIndex") == 0)
        {
            newPlayer.playerLvl = 1;
            newPlayer.playerCurrentExp = 0;
            newPlayer.playerMaxExp = 100;
            newPlayer.str = 7;
            newPlayer.mag = 7;
            newPlayer.def = 7;
            newPlayer.speed = 5;
            // Derived pools: 350 + 7*5 = 385 HP and 250 + 7*5 = 285 MP, and both are filled.
            newPlayer.maxHP = 350 + (newPlayer.str * 5);
            newPlayer.maxMP = 250 + (newPlayer.mag * 5);
            newPlayer.currentHP = newPlayer.maxHP;
            newPlayer.currentMP = newPlayer.maxMP;
            player.transform.position = new Vector3(0f, 0.55f, 1f);
        }

        if (SceneManager.GetActiveScene().name == "Ending")
        {
            credits.GetComponent<Animator>().SetTrigger("Credits");
        }

        // Only build scene 0 shows a free cursor at start.
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

        }
        else
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        if (SceneManager.GetActiveScene().name == "Game_Over")
        {
            timer = 5f;
        }
    }

    void Update()
    {
        // The nested checks limit pause and cursor handling to scenes other than Main_Menu, Ending
        // and Game_Over.
        if (SceneManager.GetActiveScene().name != "Main_Menu")
        {
            if (SceneManager.GetActiveScene().name != "Ending")
            {
                if (SceneManager.GetActiveScene().name != "Game_Over")
                {
                    // Update still runs while timeScale is 0, so Escape can resume the game.
                    if (Input.GetKeyDown(KeyCode.Escape) && !combatHandler.isFighting && !combatHandler.isBossBattle && !combatHandler.inDialogue)
                    {


                        if (isPaused == false)
                        {

                            Pause();
                        }
                        else
                        {
                            ContinueGame();
                        }
                    }

                    // The cursor state is recomputed every frame, so any change made elsewhere is
                    // overridden here.
                    if (combatHandler.isFighting || combatHandler.isBossBattle || isPaused || combatHandler.inDialogue)
                    {
                        Cursor.visible = true;
                        Cursor.lockState = CursorLockMode.None;
                    }
                    else
                    {
                        Cursor.visible = false;
                        Cursor.lockState = CursorLockMode.Locked;
                    }
                }
            }
        }

        if (SceneManager.GetActiveScene().name == "Game_Over")
        {
            // Counts in scaled time, so input is ignored for the first five seconds.
            if (timer > 0)
            {
                timer -= 1 * Time.deltaTime;
            }
            else
            {
                if (Input.anyKeyDown)
                {
                    SceneManager.LoadScene(0);
                }

            }
        }
    }

    public void NewGame()
    {
        PlayerPrefs.DeleteKey("LastSceneIndex");

        // A value of 0 makes Start in First_Scene reset the player stats.
        PlayerPrefs.SetInt("LastSceneIndex", 0);
        PlayerPrefs.Save();

        SceneManager.LoadScene(1);
    }

    public void NextScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    /// <summary>
    /// Fills the stats panel from playerObj, disables the stage audio and freezes scaled time.
    /// </summary>
    public void Pause()
    {
        isPaused = true;

        SetPlayerStatsInMenu();

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        PauseMenuUI.SetActive(true);

        foreach (AudioSource som in stageSounds) 
        {
            som.enabled = false;
        }

        Time.timeScale = 0f;
    }

    public void ContinueGame()
    {
        isPaused = false;

        PauseMenuUI.SetActive(false);

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        foreach (AudioSource som in stageSounds)
        {
            som.enabled = true;
        }

        Time.timeScale = 1f;
    }

    void SetPlayerStatsInMenu()
    {
        playerName.SetText(playerObj.playerName);

        playerLvl.SetText(playerObj.playerLvl.ToString());

        playerCurExp.SetText(playerObj.playerCurrentExp.ToString());

        playerMaxExp.SetText(playerObj.playerMaxExp.ToString());

        currentPlayerHP.SetText(playerObj.currentHP.ToString());

        maxPlayerHP.SetText(playerObj.maxHP.ToString());

        currentPlayerMP.SetText(playerObj.currentMP.ToString());

        maxPlayerMP.SetText(playerObj.maxMP.ToString());

        playerStr.SetText(playerObj.str.ToString());

        playerMag.SetText(playerObj.mag.ToString());

        playerDef.SetText(playerObj.def.ToString());

        playerSpd.SetText(playerObj.speed.ToString());
    }

    public void QuitGame()
    {
        PlayerPrefs.DeleteKey("LastSceneIndex");

        PlayerPrefs.Save();

        Application.Quit();
    }
}

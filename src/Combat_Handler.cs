/*
 * Runs random encounters and turn-based fights against Enemy assets. Update counts down timer and,
 * while the player walks with no fight or dialogue running and the timer has expired,
 * CombateChance rolls a random enemy. On success it saves the player's transform, switches to
 * combat through SetGameState and plays the panel transition. Skill buttons call StartAttack
 * through the static Instance, and each turn changes HP and MP on the shared Enemy and Player
 * objects and opens a UI_Manager dialogue. Once no dialogue is shown, Update starts EndBattle,
 * which awards experience, chains boss fights and restores the map state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.Threading.Tasks;

public class Combat_Handler : MonoBehaviour
{
    /// <summary>
    /// Position in pickedBosses of the current boss; it starts at 0, is raised only by EndBattle
    /// after a boss falls, and is never lowered here.
    /// </summary>
    private int bossIndex;
    /// <summary>
    /// Scales experience in HandleExpGain: the gain is monsterLevel squared times this value,
    /// before the level modifier is applied.
    /// </summary>
    public float coefficient = 10f;

    /// <summary>
    /// Seconds left before encounters can be rolled; set to 6 in Start, 1 after a failed roll and 5
    /// after a normal battle ends.
    /// </summary>
    public float timer = 1f;

    /// <summary>
    /// Set by SetGameState and cleared when EndBattle returns to the map; Update only rolls
    /// encounters while it is false.
    /// </summary>
    public bool isFighting;
    public bool isBossBattle;
    /// <summary>
    /// Recomputed every Update from whether either dialogue container is shown, so values assigned
    /// elsewhere hold only until then.
    /// </summary>
    public bool inDialogue;

    /// <summary>
    /// Transform saved by GetPlayerPosition and written back by ResetPlayerPosition after a normal
    /// battle.
    /// </summary>
    private Quaternion playerRotation;
    private Vector3 playerPosition;

    private MovePlayer movePlayer;

    private Animator playerAnimator;

    public GameObject transition;

    public GameObject panel;

    private Animator transitionAnimator;

    private UI_Manager uiManager;

    private Player_Stats playerStats;

    public static Combat_Handler Instance;

    public GameObject combatUI;

    public GameObject mainCamera;

    public GameObject combatCamera;

    public GameObject angelBossModel;
    public GameObject demonBossModel;

    public Transform bossCameraPosition;

    public GameObject enemySpot;

    public GameObject playerObject;

    public RuntimeAnimatorController combatAnimator;

    public RuntimeAnimatorController mapAnimator;

    public Enemy[] enemy;

    /// <summary>
    /// Boss list from the latest StartBossBattle call, walked through by bossIndex in EndBattle.
    /// </summary>
    private Enemy[] pickedBosses;

    public Player player;

    public GameObject[] bossTrigger;

    void Start()
    {
        timer = 6f;

        transitionAnimator = panel.GetComponent<Animator>();

        playerStats = playerObject.GetComponent<Player_Stats>();

        uiManager = combatUI.GetComponent<UI_Manager>();

        movePlayer = playerObject.GetComponent<MovePlayer>();

        playerAnimator = playerObject.GetComponent<Animator>();

        // Enemy assets keep their current HP and MP between uses, so each is refilled before any
        // fight.
        foreach (Enemy enemy in enemy)
        {
            ResetOpponentStats(enemy);
        }
    }


    void Update()
    {
        
        // Both outcomes of CombateChance change state before its first await (isFighting becomes
        // true or timer becomes 1), so the next frame does not roll again.
        if (movePlayer.isMoving && !isFighting && timer <= 0 && !inDialogue)
        {
            TryStartCombat();
        }

        // Counts down in scaled seconds; it may end slightly below 0, which still satisfies the
        // check above.
        if (timer > 0)
        {
            timer -= 1f * Time.deltaTime;
        }

        // This uses inDialogue as it stands before the recomputation below.
        if (inDialogue)
        {
            uiManager.skillListUI.SetActive(false);
        }
        else
        {
            uiManager.skillListUI.SetActive(true);
        }

        if (!uiManager.playerDialogueContainer.activeInHierarchy && !uiManager.enemyDialogueContainer.activeInHierarchy)
        {
            inDialogue = false;
        }
        else
        {
            inDialogue = true;
        }
        // Confirm keys close whichever dialogue is open; the player's dialogue takes precedence
        // when both are open.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Space))
        {
            if (uiManager.playerDialogueContainer.activeInHierarchy)
            {

                StartCoroutine(uiManager.HideDialogue(player.playerName));
            }
            else if (uiManager.enemyDialogueContainer.activeInHierarchy)
            {

                StartCoroutine(uiManager.HideDialogue(uiManager.enemyObject.enemyName));
            }
        }


        
        // A new EndBattle coroutine starts on each frame that meets this condition; it does
        // nothing unless a side's HP is at or below 0.
        if (isFighting && !inDialogue)
        {
            StartCoroutine(EndBattle());
        }

        // During boss fights both boss models are hidden every frame.
        if (isBossBattle)
        {
            angelBossModel.SetActive(false);

            demonBossModel.SetActive(false);
        }
    }

    /// <summary>
    /// Declared async void so Update can call it without awaiting; the roll and the state switch
    /// run synchronously up to the first delay.
    /// </summary>
    async void TryStartCombat()
    {
        await CombateChance();
    }

   


    private async Task CombateChance()
    {
        int enemyIndex = UnityEngine.Random.Range(0, enemy.Length);

        float enemyEncounter = UnityEngine.Random.Range(0f, 1f);

        // An encounter happens when the 0–1 roll is at least the enemy's encounterChance: with
        // 0.8, only rolls from 0.8 to 1 start a fight.
        if (enemyEncounter >= enemy[enemyIndex].encounterChance)
        {
            GetPlayerPosition();
            uiManager.enemyObject = enemy[enemyIndex];
            SetGameState();
            transition.SetActive(true);
            transitionAnimator.SetTrigger("Out");
            // These delays space out the Out and In transition triggers, and the transition object
            // is hidden 200 ms after In.
            await Task.Delay(500);
            transitionAnimator.SetTrigger("In");
            combatUI.SetActive(true);          
            await Task.Delay(200);
            transition.SetActive(false);
        }
        else
        {
            // A failed roll retries after about one second of play.
            timer = 1f;
        }
        await Task.Delay(500);
    }

    /// <summary>
    /// Stores the local position and rotation and logs them; its delay runs after the values are
    /// saved, so callers that don't await it still get them at once.
    /// </summary>
    private async Task GetPlayerPosition()
    {
        playerPosition = playerObject.transform.localPosition;
        playerRotation = playerObject.transform.localRotation;
        Debug.Log($"[{DateTime.Now:yyyy-MM-dd HH:mm}] - Position :{playerPosition} - Rotation:{playerRotation}");
        await Task.Delay(500);
    }

    /// <summary>
    /// Mirror of GetPlayerPosition: writes the saved values back before its delay.
    /// </summary>
    private async Task ResetPlayerPosition()
    {
        playerObject.transform.localPosition = playerPosition;
        playerObject.transform.localRotation = playerRotation;
        Debug.Log($"[{DateTime.Now:yyyy-MM-dd HH:mm}] - Restored Position :{playerPosition} - Restored Rotation:{playerRotation}");
        await Task.Delay(500);
    }
    /// <summary>
    /// The first instance becomes Instance; any later one destroys its whole GameObject, so only
    /// one handler serves the skill buttons.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Turn order: the player acts first when their speed is at least the enemy's, so ties favour
    /// the player; the second side acts only if it still has more than 0 HP.
    /// </summary>
    public void StartAttack(Attacks_Objects attack)
    {
        if (player.speed >= uiManager.enemyObject.speed) 
        {
            ExecutePlayerAttack(attack);
            
            if (uiManager.enemyObject.currentHP > 0)
            {
                EnemyAttackAI();
            }
        }
        else
        {
            EnemyAttackAI();
            
            if (player.currentHP > 0)
            {
                ExecutePlayerAttack(attack);
            }
        }
    }

    public void ExecutePlayerAttack(Attacks_Objects attack)
    {
        if (player.currentMP >= attack.manaCost)
        {
            // Damage is (magPower*mag + strPower*str)*0.4, rounded, minus the enemy's def, times
            // 0.7, rounded and floored at 0. Example: magPower 10, mag 7, no strength part, def 5
            // gives 70*0.4=28, then 28-5=23, then 23*0.7=16.1, so 16.
            int damageDone = Mathf.Max(0, Mathf.RoundToInt((Mathf.RoundToInt(((attack.magPower * player.mag) + (attack.strPower * player.str)) * 0.4f) - uiManager.enemyObject.def) * 0.7f));

            // The type is compared in lower case, so "Heal" or "HEAL" also select healing; the
            // damage computed above is then unused.
            if (attack.attackType.ToLower() == "heal")
            {
                // Example: mag 7 and magPower 20 give 2.45+20=22.45, rounded to 22, and HP is then
                // capped so it never exceeds maxHP.
                int healValue = Mathf.RoundToInt((player.mag * 0.35f) + attack.magPower);
                player.currentHP += healValue;
                
                if (player.currentHP > player.maxHP)
                {
                    player.currentHP = player.maxHP;
                }

                uiManager.CombatHealDialogue(player.playerName, attack.attackName, healValue);
                inDialogue = true;
            }
            else
            {
                // Enemy HP is not clamped and can drop below 0; EndBattle tests for <= 0.
                uiManager.enemyObject.currentHP -= damageDone;
                uiManager.CombatDamageDialogue(player.playerName, uiManager.enemyObject.enemyName, attack.attackName, damageDone);
                inDialogue = true;
            }
            // Mana is spent for both heal and damage, and only after the cost check above has
            // passed.
            player.currentMP -= attack.manaCost;
            uiManager.UpdateUI();
        }
        else
        {
            // Without enough mana the turn is spent on feedback only; nothing else changes.
            inDialogue = true;
            uiManager.CombatFeedbackDialogue("Mana insuficiente");
        }
    }

    /// <summary>
    /// Picks the enemy's move. Heal entries are found by type (the last one wins) and all others go
    /// into friendlyIndex. With a heal present, the enemy heals when it can pay and is at or below
    /// 40% HP, and otherwise uses a random non-heal attack. Without a heal, any attack is picked at
    /// random with a larger damage scale. attackList must not be empty.
    /// </summary>
    public void EnemyAttackAI()
    {
        bool attackFound = false;

        //Heal Support
        int healAttackId = 0;

        int enemyAttackId = UnityEngine.Random.Range(0, uiManager.enemyObject.attackList.Length);

        List<int> friendlyIndex = new List<int>();
        for (int i = 0; i <= uiManager.enemyObject.attackList.Length - 1; i++)
        {
            if (uiManager.enemyObject.attackList[i].attackType.ToLower() == "heal")
            {
                healAttackId = i;
                attackFound = true;
            }
            else
            {
                friendlyIndex.Add(i);
            }
        }

        if (attackFound == true)
        {
            // Example: maxHP 200 gives a threshold of 80, so the heal fires at 80 HP or less.
            if (uiManager.enemyObject.currentMP >= uiManager.enemyObject.attackList[healAttackId].manaCost && uiManager.enemyObject.currentHP <= uiManager.enemyObject.maxHP * 0.4f)
            {
                int healValue = Mathf.RoundToInt(uiManager.enemyObject.mag * 0.35f + uiManager.enemyObject.attackList[healAttackId].magPower);
                uiManager.enemyObject.currentHP += healValue;
                if (uiManager.enemyObject.currentHP > uiManager.enemyObject.maxHP)
                {
                    uiManager.enemyObject.currentHP = uiManager.enemyObject.maxHP;
                }
                uiManager.enemyObject.currentMP -= uiManager.enemyObject.attackList[healAttackId].manaCost;
                inDialogue = true;
                uiManager.CombatHealDialogue(uiManager.enemyObject.enemyName, uiManager.enemyObject.attackList[healAttackId].attackName, healValue);
               
            }
            else
            {
                // friendlyIndex must hold at least one entry here, since the pick indexes it
                // directly.
                int selectedIndex = friendlyIndex[UnityEngine.Random.Range(0, friendlyIndex.Count)];

                if (uiManager.enemyObject.currentMP >= uiManager.enemyObject.attackList[selectedIndex].manaCost)
                {
                    // Same base formula as the player's attack with the 0.4 scale; def and the 0.7
                    // factor are applied below, after mana is spent.
                    int dmgDone = Mathf.RoundToInt(((uiManager.enemyObject.attackList[selectedIndex].magPower * uiManager.enemyObject.mag) + (uiManager.enemyObject.attackList[selectedIndex].strPower * uiManager.enemyObject.str)) * 0.4f);
                    uiManager.enemyObject.currentMP -= uiManager.enemyObject.attackList[selectedIndex].manaCost;
                    dmgDone = Mathf.Max(0, Mathf.RoundToInt((dmgDone - uiManager.enemyObject.def) * 0.7f));
                    player.currentHP -= dmgDone;
                    uiManager.CombatDamageDialogue(uiManager.enemyObject.enemyName, player.playerName, uiManager.enemyObject.attackList[selectedIndex].attackName, dmgDone);
                    inDialogue = true;
                }
                else
                {
                    inDialogue = true;
                    uiManager.CombatFeedbackDialogue("Mana insuficiente.");
                }
            }
        }
        else
        {
            if (uiManager.enemyObject.currentMP >= uiManager.enemyObject.attackList[enemyAttackId].manaCost)
            {
                // This branch scales by 0.6 instead of 0.4: magPower 10, mag 7 and def 5 give 42,
                // then (42-5)*0.7=25.9, which rounds to 26.
                int dmgDone = Mathf.RoundToInt(((uiManager.enemyObject.attackList[enemyAttackId].magPower * uiManager.enemyObject.mag) + (uiManager.enemyObject.attackList[enemyAttackId].strPower * uiManager.enemyObject.str)) * 0.6f);
                uiManager.enemyObject.currentMP -= uiManager.enemyObject.attackList[enemyAttackId].manaCost;
                dmgDone = Mathf.Max(0, Mathf.RoundToInt((dmgDone - uiManager.enemyObject.def) * 0.7f));
                player.currentHP -= dmgDone;
                inDialogue = true;
                uiManager.CombatDamageDialogue(uiManager.enemyObject.enemyName, player.playerName, uiManager.enemyObject.attackList[enemyAttackId].attackName, dmgDone);
               
            }
            else
            {
                inDialogue = true;
                uiManager.CombatFeedbackDialogue("Mana insuficiente.");
            }

            if (player.currentHP <= 0)
            {
                player.currentHP = 0;
            }
        }
    }

    /// <summary>
    /// Refills HP and MP to their maximums on the asset itself.
    /// </summary>
    public void ResetOpponentStats(Enemy enemy)
    {
        enemy.currentHP = enemy.maxHP;
        enemy.currentMP = enemy.maxMP;
    }

    /// <summary>
    /// Acts only when a side has 0 HP or less. Player defeat loads Game_Over; enemy defeat grants
    /// experience and, in a boss chain, advances to the next boss or loads Ending. It then waits
    /// for a confirm key and, outside boss fights, returns the player to the map.
    /// </summary>
    public IEnumerator EndBattle()
    {


        if (uiManager.enemyObject.currentHP <= 0 || player.currentHP <= 0)
        {
            
            
            if (player.currentHP <= 0)
            {
                SceneManager.LoadScene("Game_Over");
                
            }

            if (uiManager.enemyObject.currentHP <= 0)
            {
                // HandleExpGain depends only on its arguments, so both calls give the shown amount
                // and the added amount the same value.
                uiManager.ExpGainText(player.playerName, HandleExpGain(player.playerLvl, uiManager.enemyObject.enemyLvl));
                player.playerCurrentExp += HandleExpGain(player.playerLvl, uiManager.enemyObject.enemyLvl);

                if (isBossBattle)
                {
                    bossIndex++;

                    // The next boss starts straight away with the same combat UI; after the last
                    // one, isBossBattle clears before Ending loads.
                    if (bossIndex < pickedBosses.Length)
                    {
                        StartBossBattle(pickedBosses);
                    }
                    else
                    {
                        isBossBattle = false;

                        SceneManager.LoadScene("Ending");
                    }
                }
            }

            // Checked once per EndBattle run, after experience has been added.
            if (player.playerCurrentExp >= player.playerMaxExp)
            {
                playerStats.PlayerLvlUP();
            }
            
            // Holds the result on screen until the player confirms.
            yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Space));

            inDialogue = false;

            // inDialogue was just cleared, so only isBossBattle decides whether to return to the
            // map.
            if (!isBossBattle && !inDialogue)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;

                isFighting = false;

                // Not awaited: the position and rotation are written synchronously before its
                // delay.
                ResetPlayerPosition();
                
                movePlayer.enabled = true;

                mainCamera.SetActive(true);

                combatUI.SetActive(false);

                enemySpot.SetActive(false);

                // Refills the defeated enemy before the reference is dropped, so its asset is full
                // for the next encounter.
                ResetOpponentStats(uiManager.enemyObject);

                uiManager.DestroyObject();
                
                playerAnimator.runtimeAnimatorController = mapAnimator;

                uiManager.enemyObject = null;

                // Five-second grace period before the next roll.
                timer = 5f;
            }
           
        }
    }
    /// <summary>
    /// Experience for beating a monster is level squared times coefficient, times a modifier set by
    /// the level gap. Player 5 against monster 2 (gap 3): 4*10*0.2=8. Player 1 against monster 4
    /// (gap -3): 16*10*0.8=128. Gaps from -2 to 2 keep 1.0.
    /// </summary>
    public int HandleExpGain(int playerLevel, int monsterLevel)
    {
        int levelDifference = playerLevel - monsterLevel;

        float levelModifier = 1.0f;

        if (levelDifference >= 3)
        {
            levelModifier = 0.2f;
        }
        else if (levelDifference <= -3)
        {
            levelModifier = 0.8f;
        }

        // The cast truncates, so 12.9 becomes 12.
        int expGain = (int)((Mathf.Pow(monsterLevel, 2) * coefficient) * levelModifier);

        return expGain;
    }

    /// <summary>
    /// Switches from map to combat: frees the cursor, stops movement, swaps the animator, hides the
    /// main camera, shows the enemy spot and resets the battle UI text.
    /// </summary>
    private void SetGameState()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        // Replaces the local rotation saved by GetPlayerPosition with the world rotation, which
        // ResetPlayerPosition later assigns as localRotation.
        playerRotation = playerObject.transform.rotation;

        isFighting = true;

        movePlayer.enabled = false;

        playerAnimator.runtimeAnimatorController = combatAnimator;

        mainCamera.SetActive(false);

        enemySpot.SetActive(true);

        // Clears isMoving so the encounter check in Update also fails on that count.
        movePlayer.isMoving = false;

        uiManager.SetNewBattleUiText();
    }

    /// <summary>
    /// Starts or continues a boss chain. Every boss in the list is refilled on each call, including
    /// those already beaten, then bosses[bossIndex] becomes the opponent. Unlike random encounters,
    /// it saves no player transform and plays no transition.
    /// </summary>
    public void StartBossBattle(Enemy[] bosses)
    {
        pickedBosses = bosses;

        foreach (Enemy enemy in bosses)
        {
            ResetOpponentStats(enemy);
        }

        if (bossIndex < bosses.Length)
        {
            uiManager.enemyObject = bosses[bossIndex];

            isBossBattle = true;

            SetGameState();

            // Points the Camera_Position inside the combat UI at the boss camera spot, and sets
            // the combat camera's pitch to -19 degrees.
            combatUI.GetComponentInChildren<Camera_Position>().CameraPosition = bossCameraPosition;

            combatCamera.GetComponent<Transform>().rotation = Quaternion.Euler(-19f, 0f, 0f);

            uiManager.SetNewBattleUiText();

            movePlayer.bossCamera.SetActive(false);

            combatUI.SetActive(true);
        }
    }

}

/*
 * Keeps the battle screen in step with the shared Player asset and the current Enemy. Labels for
 * name, level, HP and MP are filled on start and refreshed every frame, and one button is built
 * per player attack. A battle reset repositions the player and respawns the enemy model. Combat
 * messages go to the player's or the enemy's dialogue box depending on whose name matches the
 * attacker, and HideDialogue closes a box and then waits for a confirm key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UI_Manager : MonoBehaviour
{
    public Player player;

    public TMP_Text playerName;
    public TMP_Text playerLvl;
    public TMP_Text currentPlayerHP;
    public TMP_Text maxPlayerHP;
    public TMP_Text currentPlayerMP;
    public TMP_Text maxPlayerMP;

    [Space(10)]
    public Enemy enemyObject;
    public TMP_Text enemyName;
    public TMP_Text enemyLvl;
    public TMP_Text currentEnemyHP;
    public TMP_Text maxEnemyHP;
    public TMP_Text currentEnemyMP;
    public TMP_Text maxEnemyMP;

    [Space(10)]
    public Combat_Handler combat;
    
    public GameObject skillListUI;
    public GameObject buttonPrefab;
    public GameObject playerObject;
    
    public GameObject enemySpot;
    public GameObject enemySpawn;
    
    public float buttonSpacing;

    [Space(10)]
    public GameObject playerDialogueContainer;
    public GameObject enemyDialogueContainer;
    public TMP_Text playerDialogueText;
    public TMP_Text enemyDialogueText;

/// <summary>
/// Filling every label here gives correct text on the first frame. Each attack gets one button
/// whose label shows its summed magic and strength power and its mana cost.
/// </summary>
void Start()
    {
        playerName.SetText(player.playerName);
        playerLvl.SetText(player.playerLvl.ToString());
        currentPlayerHP.SetText(player.currentHP.ToString());
        maxPlayerHP.SetText(player.maxHP.ToString());
        currentPlayerMP.SetText(player.currentMP.ToString());
        maxPlayerMP.SetText(player.maxMP.ToString());

        for (int i = 0; i < player.attackList.Length; i++)
        {
            GameObject newButton = Instantiate(buttonPrefab);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            newButton.transform.SetParent(skillListUI.GetComponent<RectTransform>(), false);
            newButton.GetComponent<Button_Behaviour>().SetValue(player.attackList[i], player.attackList[i].attackName, (player.attackList[i].magPower + player.attackList[i].strPower).ToString(), player.attackList[i].manaCost.ToString());

            // Each button is stepped by a fixed amount per index. Example: a 200-tall list with a
            // centred pivot has yMin -100, so with 4 attacks and spacing 10 this gives -(-25 + 10)
            // * i = 15i, placing the buttons at y 22, 37, 52 and 67 after the 22 offset.
            float posY = -(skillListUI.GetComponent<RectTransform>().rect.yMin / player.attackList.Length + buttonSpacing) * i;
            RectTransform buttonRect = newButton.GetComponent<RectTransform>();
            buttonRect.anchoredPosition = new Vector2(buttonRect.anchoredPosition.x, posY + 22f);
        }
    }

    void Update()
    {
        // Refreshing every frame lets values changed elsewhere during combat show up without
        // explicit calls.
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Negative HP after a hit is shown as 0, and the stored value is left as it is.
        if (player.currentHP <= 0)
        {
            currentPlayerHP.SetText("0");
        }
        else
        {
            currentPlayerHP.SetText(player.currentHP.ToString());
        }

        if (player.currentMP <= 0)
        {
            currentPlayerMP.SetText("0");
        }
        else
        {
            currentPlayerMP.SetText(player.currentMP.ToString());
        }

        playerLvl.SetText(player.playerLvl.ToString());
        maxPlayerHP.SetText(player.maxHP.ToString());
        maxPlayerMP.SetText(player.maxMP.ToString());

        // Only the enemy's current values are refreshed here, while its name, level and maxima are
        // written by SetNewBattleUiText.
        if (enemyObject.currentHP <= 0)
        {
            currentEnemyHP.SetText("0");
        }
        else
        {
            currentEnemyHP.SetText(enemyObject.currentHP.ToString());
        }

        if (enemyObject.currentMP <= 0)
        {
            currentEnemyMP.SetText("0");
        }
        else
        {
            currentEnemyMP.SetText(enemyObject.currentMP.ToString());
        }
    }

    /// <summary>
    /// Prepares the screen for a new fight: it sets the player labels, places the player at its
    /// local origin facing 65 degrees, sets the enemy labels and spawns a fresh enemy model.
    /// </summary>
    public void SetNewBattleUiText()
    {
        playerLvl.SetText(player.playerLvl.ToString());
        maxPlayerHP.SetText(player.maxHP.ToString());
        currentPlayerHP.SetText(player.currentHP.ToString());
        maxPlayerMP.SetText(player.maxMP.ToString());
        currentPlayerMP.SetText(player.currentMP.ToString());
        playerObject.GetComponent<Transform>().SetLocalPositionAndRotation(
            new Vector3(0f, 0f, 0f),
            Quaternion.Euler(0f, 65f, 0f)
        );

        enemyName.SetText(enemyObject.enemyName);
        enemyLvl.SetText(enemyObject.enemyLvl.ToString());
        // Current enemy HP and MP are shown as their maxima, matching a fight that starts at full
        // values.
        currentEnemyHP.SetText(enemyObject.maxHP.ToString());
        maxEnemyHP.SetText(enemyObject.maxHP.ToString());
        currentEnemyMP.SetText(enemyObject.maxMP.ToString());
        maxEnemyMP.SetText(enemyObject.maxMP.ToString());
        Destroy(enemySpawn);
        // Nulling the field right after Destroy makes the check below pass every time, so a new
        // model is spawned on each call.
        enemySpawn = null;

        if (enemySpawn == null)
        {
            // The model is spawned as a child of enemySpot, so the offsets below are relative to
            // that spot.
            enemySpawn = Instantiate(enemyObject.enemyPrefab, enemySpot.GetComponent<Transform>());

            // Names are compared ignoring case. Each known enemy gets its own offset, and all of
            // them are turned -65 degrees.
            if (enemyObject.enemyName.ToLower() == "abaddon")
            {
                enemySpawn.transform.SetLocalPositionAndRotation(
                new Vector3(4.85f, -3.07f, 3.42f),
                Quaternion.Euler(0f, -65f, 0f));
            }
            else if (enemyObject.enemyName.ToLower() == "uriel")
            {
                enemySpawn.transform.SetLocalPositionAndRotation(
                new Vector3(4.4f, -1f, 3.08f),
                Quaternion.Euler(0f, -65f, 0f));
            }
            else if (enemyObject.enemyName.ToLower() == "fada")
            {
                enemySpawn.transform.SetLocalPositionAndRotation(
                new Vector3(7f, 1f, 2f),
                Quaternion.Euler(0f, -65f, 0f));
            }
            else if (enemyObject.enemyName.ToLower() == "slime")
            {
                enemySpawn.transform.SetLocalPositionAndRotation(
                new Vector3(7f, -1f, 2f),
                Quaternion.Euler(0f, -65f, 0f));
            }
            else
            {
                // Any other enemy uses the default offset and is also scaled up by 1.5.
                enemySpawn.transform.SetLocalPositionAndRotation(
                new Vector3(7f, 0f, 2f),
                Quaternion.Euler(0f, -65f, 0f));
                enemySpawn.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }
        }
    }

    /// <summary>
    /// The attacker's name, compared with the player's while ignoring case, picks which box shows
    /// the message. Any other name goes to the enemy box.
    /// </summary>
    public void CombatDamageDialogue(string attackerName, string attackedName, string attackName, int damage)
    {
        if (attackerName.ToLower() == player.playerName.ToLower())
        {
            playerDialogueContainer.SetActive(true);
            playerDialogueText.SetText("");
            playerDialogueText.SetText(string.Format("{0} usou {1} e causou {2} de dano à {3}", attackerName, attackName, damage, attackedName));
        }
        else
        {
            enemyDialogueContainer.SetActive(true);
            enemyDialogueText.SetText("");
            enemyDialogueText.SetText(string.Format("{0} usou {1} e causou {2} de dano à {3}", attackerName, attackName, damage, attackedName));
        }
    }

    public void CombatHealDialogue(string attackerName, string attackName, int healValue)
    {
        if (attackerName.ToLower() == player.playerName.ToLower())
        {
            playerDialogueContainer.SetActive(true);
            playerDialogueText.SetText("");
            playerDialogueText.SetText(string.Format("{0} usou {1} e recuperou {2} de vida", attackerName, attackName, healValue));
        }
        else
        {
            enemyDialogueContainer.SetActive(true);
            enemyDialogueText.SetText("");
            enemyDialogueText.SetText(string.Format("{0} usou {1} e recuperou {2} de vida", attackerName, attackName, healValue));
        }
    }

    /// <summary>
    /// Feedback always uses the player's box.
    /// </summary>
    public void CombatFeedbackDialogue(string text)
    {
        playerDialogueContainer.SetActive(true);
        playerDialogueText.SetText("");
        playerDialogueText.SetText(text);
    }

    public void ExpGainText(string playerName, int exp)
    {
        playerDialogueContainer.SetActive(true);
        playerDialogueText.SetText(string.Format("{0} recebeu {1} de experiência após vencer a luta!", playerName, exp));
    }

    /// <summary>
    /// As soon as the coroutine starts, it hides the box of whichever side matches the attacker by
    /// name, or both boxes if the names are equal. A caller waiting on it resumes only after
    /// Return, F or Space is pressed.
    /// </summary>
    public IEnumerator HideDialogue(string attackerName)
    {
        if (attackerName.ToLower() == player.playerName.ToLower())
        {
            playerDialogueContainer.SetActive(false);
            playerDialogueText.text = "";
        }

        if (attackerName.ToLower() == enemyObject.enemyName.ToLower())
        {
            enemyDialogueContainer.SetActive(false);
            enemyDialogueText.text = "";
        }

        yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Space));
    }
    
    /// <summary>
    /// Removes the current enemy model if one was spawned.
    /// </summary>
    public void DestroyObject()
    {
        if (enemySpawn != null){
            Destroy(enemySpawn);
        }
    }
    
}

/*
 * Plays the intro slideshow in build scene 1 and the route dialogue in later scenes. A single
 * counter i indexes the current line, and rota picks the source: 0 the triggered dialogueObject, 1
 * law, 2 chaos, 3 neutral. TriggerText opens the first dialogue; once its lines run out, the route
 * buttons appear, and LawRoute, ChaosRoute or NeutralRoute reset i and show that route's first
 * line. When a route's lines run out, the matching boss list goes to
 * Combat_Handler.StartBossBattle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Dialogue_Handler : MonoBehaviour
{
    /// <summary>
    /// Index of the dialogue line on screen; shared by the intro and every route.
    /// </summary>
    private int i;

    public Sprite[] images;

    public GameObject canvas;
    public GameObject buttons;

    public DialogueObject dialogueObject;

    public DialogueObject introDialogue;

    public DialogueObject lawDialogue; 
    
    public DialogueObject chaosDialogue;

    public DialogueObject neutralDialogue;

    public Combat_Handler combat;

    public TMP_Text textBox;

    public GameObject textContainer;

    public Image imageContainer;

    public Enemy[] bossLawRoute;

    public Enemy[] bossNeutralRoute;

    public Enemy[] bossChaosRoute;

    public MovePlayer move;

    /// <summary>
    /// Selects which dialogue Update advances: 0 the triggered dialogue, 1 law, 2 chaos, 3 neutral.
    /// </summary>
    private int rota;
    public void Start()
    {
        rota = 0;
        i = 0;
    }
    public void Update()
    {
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {


            // Text is written before the key check, so a press shows the next line on the
            // following frame.
            IntroText();

            if (Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
            {
                i++;
            }

            

            switch (i)
            {
                case 0:
                    imageContainer.sprite = images[0];
                    break;
                case 2:
                    imageContainer.sprite = images[1];
                    break;
                case 4:
                    imageContainer.sprite = images[2];
                    break;
                case 6:
                    imageContainer.sprite = images[3];
                    break;
                case 8:
                    imageContainer.sprite = images[4];
                    break;
                case 9:
                    imageContainer.sprite = images[5];
                    break;
                case 10:
                    imageContainer.sprite = images[6];
                    break;
                case 11:
                    imageContainer.sprite = images[7];
                    break;
                case 12:
                    imageContainer.sprite = images[8];
                    break;
            }

            // Moving past the last intro line loads build scene 2.
            if (i == introDialogue.dialogue.Length)
            {
                SceneManager.LoadScene(2);
            }
        }
        else
        {
            // Route dialogue advances only outside fights and boss battles, and only while
            // Combat_Handler reports a dialogue.
            if (combat.inDialogue && !combat.isFighting && !combat.isBossBattle)
            {
                if (Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
                {
                    // i is raised before display, because the line at the current i is already on
                    // screen.
                    i++;

                    if (rota == 0)
                    {
                        // At the end of the first dialogue, i resets and the route buttons take
                        // over with a free cursor.
                        if (i >= dialogueObject.dialogue.Length)
                        {
                            i = 0;
                            textContainer.SetActive(false);
                            
                            buttons.SetActive(true);

                            Cursor.visible = true;
                            Cursor.lockState = CursorLockMode.None;
                            
                        }
                        else
                        {
                            textBox.SetText(dialogueObject.dialogue[i].characterName + ": " + dialogueObject.dialogue[i].dialogueText);
                        }
                    }

                    if (rota == 1)
                    {
                        if (i >= lawDialogue.dialogue.Length)
                        {
                            // Once a route ends, combat is re-enabled and its boss chain starts;
                            // StartBossBattle sets isBossBattle, which stops this branch from
                            // running.
                            combat.enabled = true;
                            textContainer.SetActive(false);
                            combat.StartBossBattle(bossLawRoute);

                        }
                        else
                        {
                            textBox.SetText(lawDialogue.dialogue[i].characterName + ": " + lawDialogue.dialogue[i].dialogueText);
                        }
                    }

                    if (rota == 2)
                    {
                        if (i >= chaosDialogue.dialogue.Length)
                        {
                            combat.enabled = true;
                            textContainer.SetActive(false);
                            combat.StartBossBattle(bossChaosRoute);

                        }
                        else
                        {
                            textBox.SetText(chaosDialogue.dialogue[i].characterName + ": " + chaosDialogue.dialogue[i].dialogueText);
                        }
                    }

                    if (rota == 3)
                    {
                        if (i >= neutralDialogue.dialogue.Length)
                        {
                            combat.enabled = true;
                            textContainer.SetActive(false);
                            combat.StartBossBattle(bossNeutralRoute);
                        }
                        else
                        {
                            textBox.SetText(neutralDialogue.dialogue[i].characterName + ": " + neutralDialogue.dialogue[i].dialogueText);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Opens the first dialogue at the current i, normally 0, blocking movement and marking the
    /// combat handler as in dialogue.
    /// </summary>
    public void TriggerText()
    {
        move.enabled = false;
        combat.inDialogue = true;
        canvas.SetActive(true);
        textBox.SetText(dialogueObject.dialogue[i].characterName + ": " + dialogueObject.dialogue[i].dialogueText);
    }

    public void IntroText()
    {
        textBox.SetText(introDialogue.dialogue[i].dialogueText);
    }

    public void LawRoute()
    {
        rota = 1;
        i = 0;
        buttons.SetActive(false);

        textContainer.SetActive(true);

        textBox.SetText(lawDialogue.dialogue[i].characterName + ": " + lawDialogue.dialogue[i].dialogueText);
    }

    public void ChaosRoute()
    {
        rota = 2;
        i = 0;
        buttons.SetActive(false);

        textContainer.SetActive(true);

        textBox.SetText(chaosDialogue.dialogue[i].characterName + ": " + chaosDialogue.dialogue[i].dialogueText);
    }

    public void NeutralRoute()
    {
        rota = 3;
        i = 0;
        buttons.SetActive(false);

        textContainer.SetActive(true);

        textBox.SetText(neutralDialogue.dialogue[i].characterName + ": " + neutralDialogue.dialogue[i].dialogueText);
    }
}

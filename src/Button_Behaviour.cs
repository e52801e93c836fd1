using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill button that shows one attack's text and sends that attack to Combat_Handler when clicked.
/// </summary>
public class Button_Behaviour : MonoBehaviour
{
    public TMP_Text btnSkillName;
    public TMP_Text btnSkillPwr;
    public TMP_Text btnSkillCost;

    private Attacks_Objects attack;

    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>(); 
        
    }

    public void SetValue(Attacks_Objects attack, string buttonSkillName, string buttonSkillPwr, string buttonSkillCost)
    {
        this.attack = attack;
        btnSkillName.text = buttonSkillName;
        btnSkillPwr.text = buttonSkillPwr;
        btnSkillCost.text = buttonSkillCost;
        // Adds one more listener on every call, so calling this again on the same button runs the
        // click more than once.
        button.onClick.AddListener(OnButtonClick);
    }

    void OnDestroy()
    {
        button.onClick.RemoveListener(OnButtonClick);
        // Ensure no lingering listeners remain on the button when the script is destroyed
        // This prevents potential memory leaks or unexpected behavior if the button is reused or destroyed elsewhere
       
    }

    public void OnButtonClick()
    {
        // Goes through the static singleton, so a Combat_Handler must already exist in the scene.
        Combat_Handler.Instance.StartAttack(attack);
    }

}

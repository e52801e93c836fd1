/*
 * Asset holding one skill's name, type, strength and magic power, mana cost and animation for use
 * in combat.
 */
using UnityEngine;

[System.Serializable]

[CreateAssetMenu(fileName = "New Skill", menuName = "Skill")]

public class Attacks_Objects : ScriptableObject
{
    //Nome do Ataque / Magia / Item
    public string attackName;

    public string attackType;

    public int strPower;

    public int magPower;

    public int manaCost;

    //Efeito/animação/etc
    public Animation skillAnimation;
}

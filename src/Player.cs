/*
 * Asset holding the player's name, level, experience, HP, MP, stats, attacks, state and party.
 * Every component referencing the same asset reads and changes these values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Player", menuName = "Player")]
public class Player : ScriptableObject {
    public string playerName;
    public int playerLvl;
    public int playerCurrentExp;
    public int playerMaxExp;
    public int maxHP;
    public int currentHP;
    public int maxMP;
    public int currentMP;
    public int str;
    public int mag;
    public int def;
    public int speed;
    
    public Attacks_Objects[] attackList;
    public PlayerState playerState;
    public PlayerParty playerParty;
}

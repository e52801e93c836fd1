/*
 * Asset holding one opponent's level, stats, current HP and MP, encounter chance, prefab and
 * attacks; Combat_Handler changes these fields directly.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Enemy", menuName = "Enemy")]

public class Enemy : ScriptableObject
{
    public string enemyName;

    public int enemyLvl;

    public int maxHP;
    
    public int currentHP;

    public int maxMP;

    public int currentMP;

    public int str;

    public int mag;

    public int def;

    public int speed;

    /// <summary>
    /// An encounter happens when a 0–1 roll is at least this value.
    /// </summary>
    public float encounterChance;

    public GameObject enemyPrefab;

    public Attacks_Objects[] attackList;    

    public EnemyState enemyState;

    public EnemyParty enemyParty;

}

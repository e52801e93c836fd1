/*
 * Raises the referenced Player asset by one level, growing its stats and refilling HP and MP.
 */
using UnityEngine;

public class Player_Stats : MonoBehaviour
{
    public Player player;

    public void PlayerLvlUP()
    {
        player.playerLvl += 1;
        player.playerCurrentExp = 0;
        // The new level is used here, so reaching level 2 adds 300 to the cap.
        player.playerMaxExp += Mathf.RoundToInt(100 * (1.5f * player.playerLvl) );
        
        player.str += 3;
        player.mag += 2;
        player.def += 1;
        player.speed += 2;

        player.maxHP += player.str * 5;
        player.currentHP = player.maxHP;
        player.maxMP += player.mag * 5;
        player.currentMP = player.maxMP;
    }
}

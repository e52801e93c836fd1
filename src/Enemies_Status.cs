using UnityEngine;

/// <summary>
/// Fills the enemy asset's HP and MP at scene start; because the asset is shared, every user sees
/// the change.
/// </summary>
public class Enemies_Status : MonoBehaviour
{
    public Enemy enemyData;

    private SkinnedMeshRenderer myRender;
    
    // Start is called before the first frame update
    void Start()
    {
        enemyData.currentHP = enemyData.maxHP;
        enemyData.currentMP = enemyData.maxMP;
    }

    // Update is called once per frame
    void Update()
    {

    }


}

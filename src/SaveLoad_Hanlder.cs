using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveLoad_Hanlder : MonoBehaviour
{
    public Player player;
    public GameObject playerObject;
    public Menu_Controller menuController;
    private string saveFilePath;

    private void Start()
    {
        // VERIFICA se a cena atual é a de Batalha e se a cena de origem não é a do Menu
        if (SceneManager.GetActiveScene().buildIndex == 2 && PlayerPrefs.GetInt("LastSceneIndex") != 0)
        {
            string json = File.ReadAllText(saveFilePath);
            PlayerData data = JsonUtility.FromJson<PlayerData>(json);
            StartCoroutine(SetPlayerDataAndPosition(data));
        }
    }

    /// <summary>
    /// The path is set in Awake because Start, which runs after every Awake, reads the file through
    /// it.
    /// </summary>
    private void Awake()
    {
        saveFilePath = Path.Combine(Application.persistentDataPath, "savefile.json");
    }

    public void SaveGame()
    {
        GameObject player_obj = GameObject.FindGameObjectWithTag("Player");

        PlayerData data = new PlayerData();
        data.sceneName = SceneManager.GetActiveScene().name;
        data.playerName = player.playerName;
        data.playerLvl = player.playerLvl;
        data.playerCurrentExp = player.playerCurrentExp;
        data.playerMaxExp = player.playerMaxExp;
        data.maxHP = player.maxHP;
        data.currentHP = player.currentHP; // Salva o HP atual
        data.maxMP = player.maxMP;
        data.currentMP = player.currentMP; // Salva o MP atual
        data.str = player.str;
        data.mag = player.mag;
        data.def = player.def;
        data.speed = player.speed;
        // Verifica se os objetos não são nulos antes de salvar a posição
        if (player != null && player_obj != null)
        {
            // This is a local position, and SetPlayerDataAndPosition restores it as a local position,
            // so the saved value only means the same place under the same parent.
            data.position = player_obj.transform.localPosition;
        }
        else
        {
            // Salva uma posição padrão se o player ou o objeto da cena forem nulos
            data.position = new Vector3(0f, 0.55f, 1f);
        }

        // Only asset names are stored. On load they are looked up under "Attacks/" in Resources,
        // so each attack asset must keep its name and stay in that folder.
        data.attackNames = new string[player.attackList.Length];
        for (int i = 0; i < player.attackList.Length; i++)
        {
            data.attackNames[i] = player.attackList[i].name;
        }

        string json = JsonUtility.ToJson(data);
        File.WriteAllText(saveFilePath, json);
        
        menuController.ContinueGame();
    }

    public void LoadGame()
    {
        if (File.Exists(saveFilePath))
        {
            // Altera o PlayerPref para não setar os valores do player toda vez que uma saga for carregada
            PlayerPrefs.SetInt("LastSceneIndex", -1);
            PlayerPrefs.Save();

            string json = File.ReadAllText(saveFilePath);
            PlayerData data = JsonUtility.FromJson<PlayerData>(json);

            // The new scene loads on the next frame, so the check below still sees the scene
            // LoadGame was called from.
            SceneManager.LoadScene(data.sceneName);

            if (SceneManager.GetActiveScene().buildIndex == 2)
            {
                menuController.ContinueGame();
            }
        }
    }

    /// <summary>
    /// Copies every saved field onto the shared Player asset and moves the tagged Player object.
    /// The yield only delays the end of the coroutine until the frame has finished.
    /// </summary>
    IEnumerator SetPlayerDataAndPosition(PlayerData data)
    {
        GameObject player_obj = GameObject.FindGameObjectWithTag("Player");

        // Verifica se os objetos são nulos antes de usar
        if (player_obj != null)
        {
            player.playerName = data.playerName;
            player.playerLvl = data.playerLvl;
            player.playerCurrentExp = data.playerCurrentExp;
            player.playerMaxExp = data.playerMaxExp;
            player.maxHP = data.maxHP;
            player.currentHP = data.currentHP; // Carrega o HP atual
            player.maxMP = data.maxMP;
            player.currentMP = data.currentMP; // Carrega o MP atual
            player.str = data.str;
            player.mag = data.mag;
            player.def = data.def;
            player.speed = data.speed;

            // The array length follows the saved names. A name with no matching asset leaves a
            // null entry.
            player.attackList = new Attacks_Objects[data.attackNames.Length];
            for (int i = 0; i < data.attackNames.Length; i++)
            {
                player.attackList[i] = Resources.Load<Attacks_Objects>("Attacks/" + data.attackNames[i]);
            }

            player_obj.transform.localPosition = data.position;
        }

        // Aguarda o final do frame para que os outros scripts tenham acesso a esses valores
        yield return new WaitForEndOfFrame();
    }
}

/// <summary>
/// JsonUtility uses these field names as the JSON keys. Renaming a field makes older save files
/// load it as its default value.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public string sceneName;
    public Vector3 position;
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
    public string[] attackNames;
}
